/*
 * Measures the screen once and caches its sizes, density and a derived control height in static
 * fields, which the getters read and which are copied into Metrics for button and font sizes. Init
 * does the work only while the initialized flag is clear, and Reset and ReInitialize clear it so a
 * size change is measured again. Getters that need measured values call Init first if needed.
 */
using UnityEngine;

public static class ScreenInfo
{
	private static int maxWidth = -1;
	private static int maxHeight = -1;
	private static int minWidth = -1;
	private static int minHeight = -1;
	private static bool isMaximized = true;

	private static float curDPI;
	private static float minDPI;
	private static float maxDPI;

	private static float screenSize;
	private static float ctlHeight;

	private static float fixedDpi = 96;

	private static bool initialized;
	private static bool screenChangeSupported = false;

	private static bool showInfo = false;

	public static void Init()
	{
		if (!initialized)
		{
			// The flag is set before measuring because CalculateCtlHeight and Init reach IsTablet
			// and IsRetina, which would otherwise call Init again.
			initialized = true;

			// Width is the longer side and height the shorter side, whatever the orientation.
			// At half resolution the full size is kept, so that SetMaximumResolution returns to it.
			if (isMaximized)
			{
				maxWidth = Mathf.Max(Camera.main.pixelWidth, Camera.main.pixelHeight);
				maxHeight = Mathf.Min(Camera.main.pixelWidth, Camera.main.pixelHeight);
			}
			// Integer halves, so a width of 1081 gives 540.
			minWidth = maxWidth/2;
			minHeight = maxHeight/2;
			curDPI = Screen.dpi;

			//dpi may be unavailable on some platforms
			if (curDPI == 0)
			{
				//fall back to a fixed dpi so controls are sized correctly
				curDPI = fixedDpi;
			}

			maxDPI = curDPI;
			minDPI = maxDPI / 2;
		
			// Diagonal in inches: a 1920x1080 view at 96 dpi gives about 2203 pixels, or 22.9
			// inches. It must be set before CalculateCtlHeight, which reads it through IsTablet.
			screenSize = Mathf.Sqrt(Camera.main.pixelWidth*Camera.main.pixelWidth + Camera.main.pixelHeight*Camera.main.pixelHeight);
			screenSize /= curDPI;

			ctlHeight = CalculateCtlHeight();

			//initialized statically
			Metrics.btnHeight = (int)ctlHeight;
			Metrics.ctlHeight = (int)ctlHeight;
			Metrics.fontSize = (int)(ctlHeight * .75f);
			Metrics.smallFontSize = (int)(ctlHeight * .5f);

			//At CTL height of 89.6 (1204 maxw) is equivalent of phone res, so device is limited
			screenChangeSupported = maxWidth >= 800 || IsRetina();
		}

		// These blocks log the measured values only when showInfo is set.
		if (showInfo)
		{
			Debug.Log("DPI: " + curDPI);
		}

		if (showInfo)
		{
			Debug.Log("DIM: " + Camera.main.pixelWidth + "x" + Camera.main.pixelHeight);
		}

		if (showInfo)
		{
			Debug.Log("Screen: " + Screen.width + "x" + Screen.height);
		}

		if (showInfo)
		{
			Debug.Log("DIAG1: " + (screenSize));
		}

		if (showInfo)
		{
			Debug.Log("DIAG2: " + screenSize);
		}

		if (showInfo)
		{
			Debug.Log(IsTablet() + "/" + ctlHeight);
		}

		if (showInfo)
		{
			Debug.Log("CHECK: " + ctlHeight + "/" + Metrics.fontSize + "/" + Metrics.smallFontSize + "/dpi=" + curDPI);

		}
	}

	public static void Reset()
	{
		initialized = false;
		Init();
	}

	public static bool ScreenChangeSupported()
	{
		return screenChangeSupported;
	}

	public static void SetMaximumResolution()
	{
		// Goes back to the size stored at the first measurement, full screen, while
		// SetHalfResolution uses the halves in a window.
		Screen.SetResolution(maxWidth, maxHeight, true);
		isMaximized = true;
	}

	public static void SetHalfResolution()
	{
		Screen.SetResolution(minWidth, minHeight, false);
		isMaximized = false;
	}

	public static bool IsMaximized()
	{
		return isMaximized;
	}

	public static int GetMaxWidth()
	{
		return maxWidth;
	}

	public static int GetMaxHeight()
	{
		return maxHeight;
	}

	public static float GetDPI()
	{
		if (!initialized)
		{
			Init();
		}

		return maxDPI;
	}

	public static float GetScreenSize()
	{
		if (!initialized)
		{
			Init();
		}

		return screenSize;
	}

	public static float GetCtlHeight()
	{
		if (!initialized)
		{
			Init();
		}

		return ctlHeight;
	}

	/// <summary>
	/// A diagonal of 6 inches or more counts as a tablet, so a 5.5-inch screen counts as a phone.
	/// </summary>
	public static bool IsTablet()
	{
		if (!initialized)
		{
			Init();
		}
		//Seven inches can be tricky to determine as it may or may not be tablet. Hmpf.
		return screenSize >= 6;
	}

	public static bool IsPhone()
	{
		return !IsTablet();
	}

	public static int GetFontSize()
	{
		if (!initialized)
		{
			Init();
		}

		// A control height of 43.2 gives 19.2, which rounds to 19.
		return Mathf.RoundToInt(ctlHeight / 2.25f);
	}

	private static float CalculateCtlHeight()
	{
		float ctlInInches = 25;

		// Pixels per millimetre times 8.5, so a control is 8.5 mm tall on tablets and 5 mm on
		// phones.
		float sizeOfCtl = (curDPI / 25.4f) * 8.5f;

		if (!IsTablet())
		{
			sizeOfCtl = (curDPI / 25.4f) * 5;
		}

		float min, max;
		
		if (Camera.main.pixelWidth > Camera.main.pixelHeight)
		{
			max = Camera.main.pixelHeight / sizeOfCtl;
			min = Camera.main.pixelHeight / ctlInInches;
		}
		else
		{
			max = Camera.main.pixelWidth / sizeOfCtl;
			min = Camera.main.pixelWidth / ctlInInches;
		}

		// If more than 25 controls fit across the shorter side, the height becomes a 25th of that
		// side: a tablet at 96 dpi gets about 32.1 px, 1080/32.1 ≈ 33.6 is more than 25, so the
		// result is 1080/25 = 43.2.
		if (max > ctlInInches)
		{
			sizeOfCtl = min;
		}

		return sizeOfCtl;
	}

	public static bool IsRetina()
	{
		if (!initialized)
		{
			Init();
		}

		return false;
	}

	public static Rect Rect(Rect r, float factor)
	{
		r.x *= factor;
		r.y *= factor;
		r.width *= factor;
		r.height *= factor;
		return r;
	}

	/// <summary>
	/// Doubles every field of the copy; the other overload scales them by any factor.
	/// </summary>
	public static Rect Rect(Rect r)
	{
		r.x *= 2;
		r.y *= 2;
		r.width *= 2;
		r.height *= 2;
		return r;
	}
	
	//converts a point on a retina display in screen space (e.g. as given by Input.mousePosition) into a GUI point
	public static Vector2 ScreenToGuiPoint(Vector2 screenPoint)
	{
		// Flips y from the bottom-left origin of screen space to the top-left origin of GUI space.
		screenPoint.y = Screen.height - screenPoint.y;
		return (screenPoint);
	}

	public static int GetTextWidth(Font font, string text)
	{
		int i;
		int charWidth = 0;
		char c = '*';
		CharacterInfo ch;

		// Glyphs are requested first so that a dynamic font can report them; characters with no
		// glyph info add nothing to the width.
		font.RequestCharactersInTexture(text);

		for (i = 0; i < text.Length; i++)
		{
			c = text[i];

			if (font.GetCharacterInfo(c, out ch))
			{
				charWidth += ch.advance;
			}
		}

		return charWidth;
	}

	public static void UpdateTextUI(GameObject parent)
	{
		// The search includes the parent itself, and every Text found gets the size that
		// GetFontSize derives from the control height.
		UnityEngine.UI.Text[] texts = parent.GetComponentsInChildren<UnityEngine.UI.Text>();
		int fontsize = GetFontSize();

		for (int i=0; i < texts.Length; i++)
		{
			texts[i].fontSize = fontsize;
		}
	}

	public static void ReInitialize()
	{
		// Like Reset, this clears the flag so that Init measures again; ScreenResoltionChanged
		// calls it when the view size changes.
		initialized = false;
		Init();
	}
}
