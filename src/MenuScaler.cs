/*
 * Cycles a localized label through menuKeys with wrap-around and scales its panel and arrow
 * buttons to the control height. Each change is reported to messageReceiver as a MenuChanged
 * message carrying the new index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScaler : MonoBehaviour {

	public RectTransform rtMenuPanel;
	public RectTransform rtMenuPrev;
	public RectTransform rtMenuNext;
	public Text txtMenuText;

	public GameObject messageReceiver;

	public bool changeSize = true;
	public string playerPrefsKey;
	public string[] menuKeys = { "MNU_QUALITY1", "MNU_QUALITY2", "MNU_QUALITY3" };
	
	int menuItemIdx;

	void Start() {
		LNG.Init ();
		if (playerPrefsKey != null) {
			// The index defaults to 2 when nothing is stored, and a stored index past the end of
			// menuKeys falls back to 0.
			menuItemIdx = PlayerPrefs.GetInt(playerPrefsKey,2);
			if (menuItemIdx >= menuKeys.Length) {
				menuItemIdx = 0;
			}
		}

		txtMenuText.text = LNG.Get(menuKeys[menuItemIdx],menuKeys[menuItemIdx]);

		ScreenInfo.Init ();
		// Sizes are authored for a 30-pixel control: a height of 45 gives 1.5, so a 200x30 panel
		// becomes 300x45.
		float scaler = (ScreenInfo.GetCtlHeight())/30.0f;

		if (changeSize)
			rtMenuPanel.sizeDelta = new Vector2 (rtMenuPanel.sizeDelta.x * scaler, rtMenuPanel.sizeDelta.y * scaler);

		rtMenuPrev.sizeDelta = new Vector2 (rtMenuPrev.sizeDelta.x * scaler, rtMenuPrev.sizeDelta.y * scaler);
		rtMenuPrev.anchoredPosition = new Vector2 (rtMenuPrev.anchoredPosition.x * scaler, rtMenuPrev.anchoredPosition.y * scaler);

		rtMenuNext.sizeDelta = new Vector2 (rtMenuNext.sizeDelta.x * scaler, rtMenuNext.sizeDelta.y * scaler);
		rtMenuNext.anchoredPosition = new Vector2 (rtMenuNext.anchoredPosition.x * scaler, rtMenuNext.anchoredPosition.y * scaler);

		txtMenuText.fontSize = ScreenInfo.GetFontSize ();
	}

	void UpdateUI() {
		txtMenuText.text = LNG.Get(menuKeys[menuItemIdx],menuKeys[menuItemIdx]);

		if (messageReceiver)
			messageReceiver.SendMessage("MenuChanged", menuItemIdx, SendMessageOptions.DontRequireReceiver);
	}

	public void Prev() {
		menuItemIdx--;
		if (menuItemIdx < 0) {
			menuItemIdx = menuKeys.Length - 1;
		}
		UpdateUI ();
	}
	
	public void Next() {
		menuItemIdx++;
		if (menuItemIdx >= menuKeys.Length) {
			menuItemIdx = 0;
		}
		UpdateUI ();
	}
	
	/// <summary>
	/// idx is used as given, so it must lie within menuKeys for UpdateUI to index it.
	/// </summary>
	public void SetIndex(int idx) {
		this.menuItemIdx = idx;
		UpdateUI ();
	}

	
}
