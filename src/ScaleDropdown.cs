/*
 * Cycles a fixed, unlocalized label list with wrap-around and scales its panel and arrow buttons
 * by the control height over 30. Unlike MenuScaler, it keeps no saved state and sends no change
 * notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleDropdown : MonoBehaviour {
	
	public RectTransform rtMenuPanel;
	public RectTransform rtMenuPrev;
	public RectTransform rtMenuNext;
	public Text txtMenuText;
	
	int menuItemIdx;

	public string[] menuItems = new string[] { "MatCap", "Legacy", "Physical Based" };
	
	void Start() {
		// Starts at the first item, matching menuItemIdx's default of 0.
		txtMenuText.text = menuItems[0];	
		ScreenInfo.Init ();
		float scaler = (ScreenInfo.GetCtlHeight())/30.0f;
		Debug.Log (scaler);
		rtMenuPanel.sizeDelta = new Vector2 (rtMenuPanel.sizeDelta.x * scaler, rtMenuPanel.sizeDelta.y * scaler);

		rtMenuPrev.sizeDelta = new Vector2 (rtMenuPrev.sizeDelta.x * scaler, rtMenuPrev.sizeDelta.y * scaler);
		rtMenuPrev.anchoredPosition = new Vector2 (rtMenuPrev.anchoredPosition.x * scaler, rtMenuPrev.anchoredPosition.y * scaler);

		rtMenuNext.sizeDelta = new Vector2 (rtMenuNext.sizeDelta.x * scaler, rtMenuNext.sizeDelta.y * scaler);
		rtMenuNext.anchoredPosition = new Vector2 (rtMenuNext.anchoredPosition.x * scaler, rtMenuNext.anchoredPosition.y * scaler);

		txtMenuText.fontSize = ScreenInfo.GetFontSize ();
	}

	/// <summary>
	/// With three items, Prev from 0 goes to 2, and Next from 2 goes back to 0.
	/// </summary>
	public void Prev() {
		menuItemIdx--;
		if (menuItemIdx < 0) {
			menuItemIdx = menuItems.Length - 1;
		}
		txtMenuText.text = menuItems[menuItemIdx];	
	}
	
	public void Next() {
		menuItemIdx++;
		if (menuItemIdx >= menuItems.Length) {
			menuItemIdx = 0;
		}
		txtMenuText.text = menuItems[menuItemIdx];	
	}	
}
