/*
 * Shows a message panel with a shrinking progress bar. Show sets the text and duration, resets the
 * timer, makes the CanvasGroup visible and clickable, and plays the optional clip. Update then
 * shrinks the bar each frame and calls Close on any key press, a left click or a timeout. Close
 * hides the panel and clears input for the frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimedMessage : MonoBehaviour
{
	public RectTransform rtWindow;
	public CanvasGroup cg;
	public Text txt;
	public RectTransform rtProgress;
	public AudioClip snd;
	/// <summary>
	/// The 5 second default is replaced by the duration passed to Show, which itself defaults to 3.
	/// </summary>
	private float maxTime = 5.0f;
	private float elapsedTime = 0.0f;
	private bool isActive = false;
	private float ctlHeight;
	private float width;
	private float maxProgressWidth;
	private const float BAR_SIZE = 4.0f;
	private float curWidth;

	private void Start()
	{
		ScreenInfo.Init();
		// The control height is doubled here, and the window padding and height below use this
		// doubled value.
		ctlHeight = ScreenInfo.GetCtlHeight() * 2.0f; // 2.0 scale factor for text

		width = ScreenInfo.GetMaxWidth();

		txt.fontSize = ScreenInfo.GetFontSize() * 2;
		// The bar is the screen width minus one doubled control height on each side: width 1000
		// with ctlHeight 40 gives 920.
		maxProgressWidth = width - 2.0f * ctlHeight;

		rtWindow.sizeDelta = new Vector2(width - 2.0f * ctlHeight, 1.5f * ctlHeight);
	}

	private void Update()
	{
		if (isActive)
		{
			if (Input.anyKeyDown || Input.GetMouseButtonDown(0))
			{
				Close();
			}

			elapsedTime += Time.deltaTime;
			float per = elapsedTime / maxTime;

			// The width falls linearly to zero: with a duration of 3 and 1.5 s elapsed, per is 0.5
			// and a 920 bar is 460 wide.
			rtProgress.sizeDelta = new Vector2(maxProgressWidth - per * maxProgressWidth,
				BAR_SIZE);
            if (elapsedTime >= maxTime)
			{
				Close();
			}
		}
	}

	public void Show(string message, float duration = 3.0f)
	{
		maxTime = duration;
		txt.text = message;
		elapsedTime = 0;
		isActive = true;

		cg.alpha = 1;
		cg.interactable = true;
		cg.blocksRaycasts = true;

		// The clip plays only if one is assigned, at the main camera's position.
		if (snd)
		{
			AudioSource.PlayClipAtPoint(snd, Camera.main.transform.position);
		}

        curWidth = maxProgressWidth;
		rtProgress.sizeDelta = new Vector2(curWidth, BAR_SIZE);
    }

	public void Close()
	{
		isActive = false;
		cg.alpha = 0;
		cg.interactable = false;
		cg.blocksRaycasts = false;
		rtProgress.sizeDelta = new Vector2(0, BAR_SIZE);
		// ResetInputAxes clears keys and buttons for this frame, so the press that closed the
		// message is not also picked up by other scripts.
		Input.ResetInputAxes();
	}
}
