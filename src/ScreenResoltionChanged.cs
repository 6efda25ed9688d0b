using UnityEngine;

/// <summary>
/// Polls the camera size every frame. ScreenInfo is refreshed before the receivers are told, so
/// they read the new metrics. Every receiver entry must be set.
/// </summary>
public class ScreenResoltionChanged : MonoBehaviour
{
	public GameObject[] receiver;

	private float curWidth;
	private float curHeight;

	// Once be called at the first time, 
	void Start ()
	{
		// curWidth be got width of screen of inspector
		curWidth = Camera.main.pixelWidth;
		// curHeight be got height of screen of inspecter
		curHeight = Camera.main.pixelHeight;
	}
	
	// Once be called at every frame
	void Update ()
	{
		// When width or height changed
		if (Camera.main.pixelWidth != curWidth || Camera.main.pixelHeight != curHeight)
		{
			// update width and height
			curWidth = Camera.main.pixelWidth;
			curHeight = Camera.main.pixelHeight;
			ScreenInfo.ReInitialize();

			for (int i=0; i < receiver.Length; i++)
			{
				receiver[i].SendMessage("ScreenResolutionChanged");
			}
		}
	}
}
