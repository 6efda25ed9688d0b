using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Attachments : MonoBehaviour {

	

	// our GUI skin & font
	public GUISkin mySkin;
	public Font font;
  public bool ignoreEscape;

	public GUIStyle evenStyle;
	public GUIStyle oddStyle;
	public GUIStyle selectedStyle;
	public GUIStyle buttonStyle;
	public GUIStyle captionStyle;


	public Texture2D evenBg;
	public Texture2D oddBg;
	public Texture2D highlightBg;
	public Texture2D captionBg;

	/// <summary>
	/// A press released before this delay counts as a click, and a longer hold selects the row
	/// under the finger once the delay has passed.
	/// </summary>
	public float clickDelay = 0.25f; // Time allowed between finger down and finger up for a click to be valid
	
	Rect scrollScreen		= new Rect(8,40,0,0);
	Rect scrollRange 		= new Rect(0,0,0,0);


	Rect btnBar;

	bool recalcLayout;
	Vector2 scrollPos	= Vector2.zero;
	ArrayList items;
	int row = -1;

	
	float downTime;												// Time when the users finger first came down
	Vector2 startPosFinger;										// Position of the users finger when it first came down
	Vector2 startPosScroll;										// Scrollbar position when the user first pressed down
	
	public string docPath;
	

	private GameObject areaManager;

	void Start () {
    ScreenInfo.Init();
    LNG.Init ();

    captionStyle  = SetStyle(captionStyle, Color.white, captionBg);
    selectedStyle = SetStyle (selectedStyle, Color.black, highlightBg);
		evenStyle     = SetStyle (evenStyle, Color.black, evenBg);
		oddStyle      = SetStyle (oddStyle, Color.black, oddBg);
    buttonStyle.fontSize = Metrics.smallFontSize;
	}

  void Update() {
    if(Input.GetKeyUp(KeyCode.Escape)) {
      // The reset and the one-frame delay in CloseDelayed keep the same Escape release from being
      // handled again.
      ignoreEscape = true;
      Input.ResetInputAxes ();
      StartCoroutine(CloseDelayed());
      return;
    }


    // Don't do anything if there are no touches, and also there was no recent mouse clicks
    if (Input.touchCount == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
      return;
    
    // On mobile devices, use the first touch to control the scroll view
    if (Input.touchCount>0) {
      Touch touch = Input.touches[0];
      
      // Touches outside the list area are ignored, including when they end.
      if (!scrollScreen.Contains(touch.position)) return;
      
      // Record initial touch position
      if (touch.phase==TouchPhase.Began) {
        downTime       = Time.time;
        startPosFinger = touch.position;
        startPosScroll = scrollPos;
        row = -1;
      } else {
        // Modify scroll position while touch is down
        scrollPos.y = startPosScroll.y + (touch.position - startPosFinger).y;
        
        // Determine which row was initially clicked
        if (row == -1 && Time.time>downTime+clickDelay)
          row = TouchToRowIndex(touch.position);
        
        // Check if the touch ended while within click delay
        if (touch.phase ==TouchPhase.Ended && Time.time<downTime+clickDelay)
          row = TouchToRowIndex(touch.position);
      }
    } else if (Input.GetMouseButton(0)){
      
      // Don't do anything if the mouse is outside the scroll sreen
      if (!scrollScreen.Contains((Vector2)Input.mousePosition)) return;
      
      // Gather initial click information
      if (Input.GetMouseButtonDown(0)) {
        downTime       = Time.time;
        startPosFinger = (Vector2)Input.mousePosition;
        startPosScroll = scrollPos;
        row = -1;
        // The press frame only records the starting state, and scrolling begins on the next frame.
        return;
      } else {
        // Scroll
        scrollPos.y = startPosScroll.y + ((new Vector2(Input.mousePosition.x,Input.mousePosition.y)) - startPosFinger).y;
        // Check which row was clicked
        if (row == -1 && Time.time>downTime+clickDelay)
          row = TouchToRowIndex((Vector2)Input.mousePosition);
      }
    } else if (Input.GetMouseButtonUp(0)) {
      // Check if click is valid, get row number if it is
      if (Time.time<downTime+clickDelay)
        row = TouchToRowIndex((Vector2)Input.mousePosition);
    }
  }
	void OnGUI () {

		GUI.skin = mySkin;
		GUI.skin.font = font;
		
		if (recalcLayout) {

			scrollRange.width = Camera.main.pixelWidth;		
			// The scroll content is one row per item, and never shorter than the visible area so
			// that a short list still scrolls.
			scrollRange.height = items.Count * Metrics.ctlHeight;
			if (scrollRange.height < scrollScreen.height) {
				scrollRange.height = scrollScreen.height;
			}

			recalcLayout = false;
		}
    GUI.Label(new Rect(0,0,Camera.main.pixelWidth,Metrics.ctlHeight),LNG.Get("GUI_ATTACHMENT","Available documents"),captionStyle);
		GUI.DrawTexture (scrollScreen, evenBg);
		GUI.DrawTexture (btnBar, captionBg);

		// The open button stays disabled until a row has been selected.
		GUI.enabled = (row == -1 ? false : true);
    if (GUI.Button(new Rect(16,btnBar.y+Metrics.btnBorder,Metrics.btnHeight*4,Metrics.btnHeight),LNG.Get("GUI_SHOW","Back"),buttonStyle)) {
      // The row index refers to the items list that Show supplied.
      string myFile = docPath +"/"+ (items[row] as CadDocument).drawingFile;
      
      Debug.Log(myFile);
      Application.OpenURL(myFile);
      return;
		}
		GUI.enabled = true; 
    if (GUI.Button(new Rect(16+Metrics.btnHeight*4,btnBar.y+Metrics.btnBorder,Metrics.btnHeight*4,Metrics.btnHeight),LNG.Get("GUI_BACK","Back"),buttonStyle)) {
				Hide ();
				return;
		}


		// gui ScrollView will just throw exception on mobile devices - omit scroll view logic if touch or mouse click
		if (Input.touchCount > 0 || Input.GetMouseButton(0)) {
        // While a touch or mouse button is down, the scroll position comes from Update, so the
        // value returned here is discarded.
        GUI.BeginScrollView (scrollScreen, scrollPos, scrollRange); // only begin - no end causes error
      } else {
        scrollPos = GUI.BeginScrollView (scrollScreen, scrollPos, scrollRange);
      }

    int yPos = 0;
    for (int i = 0; i < items.Count; i++) {
      GUIStyle myStyle;
      // Row striping uses the row position, and the selected row overrides the stripe.
      if (yPos % 2 == 0) {
        myStyle = evenStyle;
      } else {
        myStyle = oddStyle;
      }
      if (yPos == row) {
        myStyle = selectedStyle;
      }
      GUI.Label(new Rect(0,yPos*Metrics.ctlHeight,8,Metrics.ctlHeight),string.Empty,myStyle);
      CadDocument doc = items[i] as CadDocument;
      GUI.Label(new Rect(0,yPos*Metrics.ctlHeight,Camera.main.pixelWidth,Metrics.ctlHeight),doc.drawingFile,myStyle);
      yPos++;
    }
    GUI.EndScrollView();



	}

	public void Show(Rect r, ArrayList a) {

		row = -1;

		items = a;

		// The list area lies between the caption row at the top and the button bar at the bottom,
		// each one control high.
		scrollScreen = new Rect(0,Metrics.ctlHeight,Camera.main.pixelWidth,Camera.main.pixelHeight-(Metrics.ctlHeight*2));

		btnBar = new Rect(0,Camera.main.pixelHeight-Metrics.ctlHeight,Camera.main.pixelWidth,Metrics.ctlHeight);

		// The content size is recalculated in OnGUI because it depends on the new item count.
		recalcLayout = true;
		enabled = true;
	}
	

	public void Hide () {
		enabled = false;
	}

  IEnumerator CloseDelayed() {
    yield return 0;
    Hide ();
    ignoreEscape = false;
  }
   
  GUIStyle SetStyle(GUIStyle tmp, Color clr, Texture2D tx) {
    tmp.normal.textColor = clr;
    tmp.alignment = TextAnchor.MiddleLeft;
    tmp.normal.background = tx;
    tmp.fontSize = Metrics.smallFontSize;
    return tmp;
  }
  
  // Helper Functions
  
  int TouchToRowIndex(Vector2 touchPos) {
    // The screen y is measured from the bottom while GUI rows count from the top, so the value is
    // flipped, shifted by the scroll offset, and reduced by the caption row.
    float posY = Camera.main.pixelHeight - touchPos.y;
    posY += scrollPos.y;
    posY -= Metrics.ctlHeight;
    
    int rowIndex = (int)(posY/Metrics.ctlHeight);
    // Positions above the first row are clamped to the first item, and positions below the last
    // row to the last item.
    rowIndex = Mathf.Max(rowIndex, 0);
    rowIndex = Mathf.Min(rowIndex, items.Count-1);
    return rowIndex;
  }
}
