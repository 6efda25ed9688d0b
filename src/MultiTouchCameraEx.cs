using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Orbits the camera around cameraTarget. The view is held as curRotX, curRotY and curDistance, and
/// SetPosition turns those three values into a transform. Touch input is used on iOS and Android
/// and the mouse is used everywhere else.
/// </summary>
public class MultiTouchCameraEx : MonoBehaviour
{

	// public variable declaration
	public Transform		cameraTarget;			//camera's target object
	public GameObject		sceneHandler;			//scene handler
	public float zoomSpeed = 40;                    //user defines zoom speed
	public float explodeSpeed = 1;                  //user defines explode speed
	public RectTransform	rtZoomArea;
	public Image			imgZoomArea;
	public AudioClip		collisionSound;
    public bool				showGradientBackground = true;
	public GameObject		modelManager;

    // private variable declaration
    private float 			initialDistance;            //camera distance at the start of pinch
	private float 			initialDiff;                //distance between two fingers at the start of pinch
    private float			curDistance;            //user pinched distance
    private float 			curRotX;
    private float 			curRotY;
	private float			lastDistance;
	private float			lastRotX;
	private float			lastRotY;
	private float 			minDistance;            //min distance camera can go from target
    private float 			maxDistance;            //max distance camera can go from target
    private float 			rayDistance = Mathf.Infinity;   //raycast for object select
	private bool			useMouse = true;
	private Vector3			mouseDownPos;
	private Vector2			touchDownPos;
	private RaycastHit		hit;
	private bool			zoomSelect = false;
	private float			zoomWidth;
	private float			zoomHeight;
	private bool			hitAvail = false;
	private RaycastHit		lastHit;
	private float			downTime;
	private int				layerMask = 3;
	private float			explosionValue = 0;
	private float			initialExplosion;
	private float			lastDblTap = 0f;

	//Zoom
	private Vector2			zoomDownPos;
	private Vector2			curZoomPos;
    private float			height;

	void Awake()
	{
		lastDblTap = 0;

		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			useMouse = false;
		}

		// The starting orbit distance is taken from the camera's z position. The target position
		// is not used here.
		curDistance = Mathf.Abs(transform.position.z);
		lastDistance = curDistance;
		downTime = Time.time;

		MaskOutlinedObjects mask = gameObject.AddComponent<MaskOutlinedObjects>();
		mask.thickness = 1;
	}

	void Start()
	{
		ScreenInfo.Init();
		height = ScreenInfo.GetMaxHeight();
	}

    //called on each frame
    void Update()
    {
		if (useMouse)
		{
			HandleMouse(Time.deltaTime);
			return;
		}

		if (Input.touchCount == 0)
		{
			return;
		}

       Touch touch0 = Input.GetTouch(0);
    
		try
		{
			if (Input.touchCount == 2)
			{
				Touch touch1 = Input.GetTouch(1);
				float distance = Vector2.Distance(touch0.position, touch1.position);

				// A pinch may turn between exploding and zooming, so its start is kept for both.
				if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
				{
					initialDistance = curDistance;
					initialDiff = distance;
					initialExplosion = explosionValue;
				}

				//visual check - don't do it exactly but is same check used by system
				if (Mathf.Abs(touch0.position.x - touch1.position.x) > Mathf.Abs(touch0.position.y - touch1.position.y))
				{
					// Explosion grows with the finger spread and adds to the value from when the
					// pinch began. For example, fingers going from 200 to 400 px give 1 - 0.5 =
					// 0.5 on top of the old value. Fingers going from 200 to 100 px give -1, which
					// the clamps below turn into 0.
					explosionValue = 1 - (initialDiff / distance);
					explosionValue += initialExplosion;

					if (explosionValue < 0)
					{
						explosionValue = 0;
					}

					if (explosionValue > 1)
					{
						explosionValue = 1;
					}

					modelManager.SendMessage("ExplodeModel", explosionValue);
				}
				else
				{
					// The previous distance is saved first so that CollisionReset can restore it.
					lastDistance = curDistance;

					// Distance is inversely proportional to the finger spread. With a start
					// distance of 10 and a spread going from 200 to 400 px, curDistance becomes 5.
					curDistance = initialDistance * (initialDiff / distance);

					ClampDistance();
					SetPosition();
				}
			}
			else if (Input.touchCount == 1 && touch0.tapCount == 2 && (Time.time - lastDblTap) > 0.3f)
			{
				lastDblTap = Time.time;
				//Check to see if hit something
				Ray ray = GetComponent<Camera>().ScreenPointToRay(touch0.position);

				if (Physics.Raycast(ray, out hit, rayDistance))
				{
                    Transform t = hit.transform;

                    // The selected part is the ancestor whose parent is tagged "root", not the
                    // collider that was hit.
                    while (t.parent && t.parent.tag != "root")
                    {
						t = t.parent;
                    }

                    if (t.parent && t.parent.tag == "root")
					{
						if (sceneHandler)
						{
							sceneHandler.SendMessage("ChangeSelectionExternal", t);
						}

						return;
					}
                    else
                    {
                        Debug.Log("Unsolved: " + hit.transform.gameObject.name);
                    }
				}
			}
			else if (touch0.phase == TouchPhase.Began)
			{
				touchDownPos = touch0.position;
			}
			else if (touch0.phase == TouchPhase.Moved)
			{
				lastRotX = curRotX;
				lastRotY = curRotY;

				Vector2 delta = touch0.position - touchDownPos;
				// pixelWidth is an int, so the divisor is truncated. On a 1920 px view it is 5,
				// and a 100 px drag turns 20 degrees.
				curRotY += delta.x / (Camera.main.pixelWidth / 360);
				curRotX -= delta.y / (Camera.main.pixelHeight / 360);
				SetPosition();
				// The anchor is moved every frame, so each delta covers only the last frame's
				// movement.
				touchDownPos = touch0.position;
			}
		}
 		catch (Exception e)
		{
			Debug.Log("Camera Update():" + e.Message);
		}

		// When one of two fingers lifts, the anchor is moved to the finger still down. Without
		// this the next one-finger drag would jump.
		if (Input.touchCount == 2)
		{
			Touch touch1 = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);

			if (touch1.phase == TouchPhase.Ended || touch2.phase == TouchPhase.Ended)
			{
				if (touch1.phase == TouchPhase.Ended)
				{
					//Set second finger location as center of rotation
					touchDownPos = touch2.position;
				}
				if (touch2.phase == TouchPhase.Ended)
				{
					//Set first finger location as center of rotation
					touchDownPos = touch1.position;
				}
			}
		}
	}

    /// <summary>
    /// Desktop controls. Scroll zooms, Alt+scroll explodes, Shift+drag draws a zoom box, two clicks
    /// within 0.4 s select a part, and a drag orbits.
    /// </summary>
    void HandleMouse(float deltaTime)
    {
        if (Input.GetAxis ("Mouse ScrollWheel") != 0f) 
		{
			if (Input.GetKey(KeyCode.LeftAlt))
			{
				// Scrolling up lowers the explosion value.
				explosionValue -= Input.GetAxis ("Mouse ScrollWheel") * deltaTime * explodeSpeed;

				if (explosionValue < 0)
				{
					explosionValue = 0;
				}

				if (explosionValue > 1)
				{
					explosionValue = 1;
				}

				modelManager.SendMessage("ExplodeModel", explosionValue);
			}
			else
			{
				float distSpeed = Input.GetAxis ("Mouse ScrollWheel") * deltaTime * zoomSpeed;
				lastDistance = curDistance;
				// The zoom step is a fraction of the allowed range. A scroll axis of 0.1 over
				// 0.016 s at zoomSpeed 40 moves 6.4% of (maxDistance - minDistance).
				curDistance -= distSpeed * (maxDistance - minDistance);
				ClampDistance();
				SetPosition ();
			}
        }

		if (Input.GetMouseButtonDown (0) && Input.GetKey ("left shift")) 
		{
			//User is selecting a region
			downTime = Time.time;
			zoomSelect = true;
			hitAvail = false;
			zoomDownPos = (Vector2)Input.mousePosition;
		}
		else 
		if (Input.GetMouseButtonDown (0) && !zoomSelect) 
		{
		    mouseDownPos = Input.mousePosition;

			//Is this a single or double tap?
			if (Time.time - downTime < .4)
			{
				//Check to see if hit something
				Ray ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

				// layerMask is a bit mask, so 3 limits the ray to layers 0 and 1.
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
				{
                    Transform t = hit.transform;

                    while (t.parent && t.parent.tag != "root")
                    {
                        t = t.parent;
                    }

					try
					{
	                    if (t.parent && t.parent.tag == "root")
						{
							if (sceneHandler)
							{
								sceneHandler.SendMessage("ChangeSelectionExternal", t);
							}

							return;
						}
	                    else
	                    {
	                        Debug.Log("Unsolved: " + hit.transform.gameObject.name);
	                    }
					}
					catch
					{
					}
				}

				downTime = Time.time;
				return;
			}
			else
			{
				//prep to register next downtime
				downTime = Time.time;
			}
		}
		else
		if (Input.GetMouseButton (0) && !zoomSelect) 
        {
			lastRotX = curRotX;
			lastRotY = curRotY;
 		    // The anchor is reset below, so the orbit follows only the mouse movement since the
 		    // last frame.
 		    Vector2 dMousePos = (Vector2) (Input.mousePosition - mouseDownPos);
            curRotY += (dMousePos.x / (Camera.main.pixelWidth / 360));
			curRotX -= (dMousePos.y / (Camera.main.pixelHeight / 360));
            SetPosition();
            mouseDownPos = Input.mousePosition;
        }

		if (zoomSelect) 
		{
			DoZoom(Input.mousePosition);
		}
	}

	/// <summary>
	/// Box zoom. The box is white once any ray has hit and red until then. The last hit is kept, so
	/// releasing over empty space still zooms to that point.
	/// </summary>
	void DoZoom(Vector3 mousePosition)
	{
		Ray ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
		RaycastHit hit0;

		if (Physics.Raycast (ray, out hit0) ) 
		{
			imgZoomArea.color = new Color(1,1,1,.25f);
			hitAvail = true;
			lastHit = hit0;
		}
		else if (!hitAvail) 
		{
			imgZoomArea.color = new Color(.5f,0,0,.25f);
		}

		curZoomPos = (Vector2)mousePosition;
		MouseToUI();

		// The box also ends when Shift is released, not only when the button is released.
		if (Input.GetMouseButtonUp (0) || !Input.GetKey("left shift"))
		{
			//clear state
			lastDistance = curDistance;

			// A click without a box (zero width and height) does not zoom.
			if (hitAvail && (zoomWidth > 0 || zoomHeight > 0))
			{
				//Correct for ratios
				cameraTarget.position = lastHit.point;
				// The longer side of the box sets the scale. A 480 px box on a 1920 px view
				// divides the distance by 4, so 20 becomes 5, and the 0.9 factor then makes it
				// 4.5.
				if (zoomWidth > zoomHeight) 
				{
					curDistance = curDistance / (GetComponent<Camera>().pixelWidth / zoomWidth);
				} 
				else 
				{
					curDistance = curDistance / (GetComponent<Camera>().pixelHeight / zoomHeight);
				}

				curDistance = curDistance * 0.9f;
			}

			//Handle under scale
			curDistance = Mathf.Max(0.01f, curDistance);

            // The boxed distance becomes the lower bound for ClampDistance until SetDistanceMinMax
            // runs again.
            minDistance = curDistance;
            zoomSelect = false;
			rtZoomArea.sizeDelta = Vector2.zero;
			hitAvail = false;
            SetPosition();
		}
	}

	/// <summary>
	/// Restores the view saved in the last* fields before the latest change.
	/// </summary>
	private void CollisionReset()
	{
		curDistance = lastDistance;
		curRotX = lastRotX;
		curRotY = lastRotY;

		transform.rotation = Quaternion.Euler(new Vector3(curRotX, curRotY, 0f));
		transform.position = (cameraTarget.position - (transform.forward * curDistance));
	}

    //set position of camera based on rot and dist
    private void SetPosition()
    {
        try
        {
			// Rotation must be set first because the position uses the new transform.forward.
			transform.rotation = Quaternion.Euler(new Vector3(curRotX, curRotY, 0f));
            transform.position = (cameraTarget.position - (transform.forward * curDistance));
        }
        catch (Exception e)
        {
            Debug.Log("SetPosition: " + e.Message);
        }
    }

    private void ChangeState(int newState)
    {
    }

	//Set distance correctly based on volume
	private void CamDistance(float newDistance)
	{
		lastDistance = curDistance;
		curDistance = newDistance;
		SetPosition();
	}

    void SetISO()
    {
        try
        {
            // Fixed isometric angles. The last* fields match them, so CollisionReset returns here.
            curRotX = 45f;
            curRotY = -45f;

			lastRotX = curRotX;
			lastRotY = curRotY;

			SetPosition();
        }
        catch (Exception e)
        {
            Debug.Log("SetPosition: " + e.Message);
        }
    }

	//Set distance correctly based on volume
	private void SetISODistance(float dist)
	{
		lastDistance = curDistance;
		curDistance = dist;
		SetISO();
	}

    //Set up max/min boundaries of application
	private void SetDistanceMinMax()
    {
		try
		{
            float lowest = cameraTarget.lossyScale.x;

            if (cameraTarget.lossyScale.y < lowest)
            {
                lowest = cameraTarget.lossyScale.y;
            }

            if (cameraTarget.lossyScale.z < lowest)
            {
                lowest = cameraTarget.lossyScale.z;
            }

			minDistance = Mathf.Sqrt(2*lowest);

            float highest = cameraTarget.lossyScale.x;
            
            if (cameraTarget.lossyScale.y > highest)
            {
                highest = cameraTarget.lossyScale.y;
            }

            if (cameraTarget.lossyScale.z > highest)
            {
                highest = cameraTarget.lossyScale.z;
            }

			minDistance = Mathf.Sqrt(2 * (lowest * lowest));

			maxDistance = highest * 3;

            //change clipping plane to cover the max distance
            Camera.main.farClipPlane = 2 * (maxDistance);

			//could be done with a 3f from floor if we don't want mobile specific code
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				//for a minDist of 202, value will be 40.4f which for mobile is near enough (was a 20.f)
				Camera.main.nearClipPlane = minDistance/5.0f;
			}
			else
			{
				//for a minDist of 202, value will be 2.02f which for mobile is near enough (was a 0.301f)
				Camera.main.nearClipPlane = minDistance/100.0f;
			}

			// Re-clamps the current distance against the new bounds.
			ClampDistance();
			SetPosition();
        }
        catch (Exception e)
		{
			Debug.Log("SetPositionMinMax: " + e.Message);
        }
    }

	/// <summary>
	/// Max is applied last, so it wins if min exceeds max.
	/// </summary>
	private void ClampDistance()
	{
		if (curDistance < minDistance)
		{
			curDistance = minDistance;
		}

		if (curDistance > maxDistance)
		{
			curDistance = maxDistance;
		}
	}

	/// <summary>
	/// A newly loaded model starts unexploded.
	/// </summary>
	void OnModelLoaded()
	{
		explosionValue = 0;
	}

	/// <summary>
	/// Converts the drag box from screen pixels to a UI rect measured from the top. height is the
	/// shorter screen side from ScreenInfo.
	/// </summary>
	void MouseToUI()
	{
		//top/left of screen is 0,0 on iOS; bottom/left is 0,0 in Screen/
		Vector2 first = new Vector2(zoomDownPos.x, height - zoomDownPos.y);
		Vector2 second = new Vector2(curZoomPos.x, height - curZoomPos.y);

		float minx = Mathf.Min(first.x, second.x);
		float maxx = Mathf.Max(first.x, second.x);
		float miny = Mathf.Min(first.y, second.y);
		float maxy = Mathf.Max(first.y, second.y);

		// miny is measured downward from the top, so it is negated for anchoredPosition, where y
		// grows upward.
		Vector2 position = new Vector2(minx, -miny);
		Vector2 size = new Vector2(maxx - minx, maxy - miny);
		// The zoom width and height stay in screen pixels for the ratio in DoZoom.
		zoomWidth = size.x;
		zoomHeight = size.y;

		rtZoomArea.anchoredPosition = position;
		rtZoomArea.sizeDelta = size * 2;	//my world size is 1/2 maxx and appears to be centered
	}
}
