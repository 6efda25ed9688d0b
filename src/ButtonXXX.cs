/*
 * Sizes a toggle, its overlay and a selection strip from the control height at startup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonXXX : MonoBehaviour {

	public RectTransform rtToggle;
	
	public RectTransform rtSelect;
	public RectTransform rtOverlay;
	public Text txt;

	// Use this for initialization
	void Start () {
		// For example, with a height of 40 the toggle is 40x40 at (20,0), the overlay 20x20 at
		// (-10,10), and the selection GLB.listSize wide at x = 40 - listSize/2.
		float toggleSize =  ScreenInfo.GetCtlHeight();

		rtToggle.sizeDelta = new Vector2(toggleSize, toggleSize);
		rtToggle.anchoredPosition = new Vector2 (toggleSize / 2, 0);

		rtOverlay.sizeDelta = new Vector2 (toggleSize / 2, toggleSize/2);
		rtOverlay.anchoredPosition = new Vector2 (-toggleSize / 4, toggleSize /4);

		rtSelect.sizeDelta = new Vector2(GLB.listSize, toggleSize);
		rtSelect.anchoredPosition = new Vector2 (-(GLB.listSize / 2f)+toggleSize, 0);

	}
	
	
}
