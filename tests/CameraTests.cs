/*
 * Tests feed the viewer camera script frames of simulated mouse, wheel, key and touch input
 * through Host. They then check where the camera ends up, which explode values the model manager
 * receives and which part the scene handler is told to select. SceneProbe stands in for both
 * receivers: SendMessage reaches its private methods by name, and each method appends what it got
 * to the shared list in order. The constructor builds the scene and wires it into the camera
 * script, and every test runs at least one frame before its first input.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands for another scene's object: logs the messages sent to it, and GL.wireframe when it sits
/// on a camera that renders.
/// </summary>
public class SceneProbe : MonoBehaviour
{
    /// <summary>
    /// Explode casts each entry to float, so it throws if this list holds anything else.
    /// </summary>
    public readonly List<object> got = new List<object>();

    /// <summary>
    /// None of these methods has a caller in code; SendMessage finds them by name through
    /// Host.FindMethod even though they are private, and a method with one parameter is handed the
    /// message's value.
    /// </summary>
    void ExplodeModel(float value) => got.Add(value);
    void ChangeSelectionExternal(Transform part) => got.Add(part);
    void ToggleAll() => got.Add("ToggleAll");
    void OnPreRender() => got.Add(GL.wireframe);
    void GetOnlineImages(WebData wd) => got.Add(wd);
}

/// <summary>
/// The viewer's camera as its scene sets it up: a main camera at (0, 0, -10) looking at a target
/// at the origin scaled 2 x 4 x 8, a part "Part" under a "root" model with its collider on a child
/// "Bolt" at the origin, and a collider "Loose" at x = 3 under no root.
/// </summary>
public class CameraTests : UnityTest
{
    private readonly MultiTouchCameraEx cam;
    private readonly Transform target, part;
    private readonly SceneProbe manager, handler;

    public CameraTests()
    {
        target = new GameObject("Target").transform;
        part = new GameObject("Part").transform;
        manager = new GameObject("ModelManager").AddComponent<SceneProbe>();
        handler = new GameObject("SceneHandler").AddComponent<SceneProbe>();
        GameObject go = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        go.transform.position = new Vector3(0, 0, -10);
        cam = go.AddComponent<MultiTouchCameraEx>();
        target.localScale = new Vector3(2, 4, 8);
        // The Model carries the root tag and Part hangs directly under it, with Bolt one level
        // lower; the selection tests expect Part to be reported, not the Bolt that the ray hits.
        part.SetParent(new GameObject("Model") { tag = "root" }.transform);
        // Bolt keeps the default unit BoxCollider at the origin, so it spans -0.5..0.5 on each
        // axis and its near face lies at z = -0.5; Loose's box spans x 2.5..3.5.
        new GameObject("Bolt", typeof(BoxCollider)).transform.SetParent(part);
        new GameObject("Loose", typeof(BoxCollider)).transform.position = new Vector3(3, 0, 0);
        cam.cameraTarget = target;
        cam.modelManager = manager.gameObject;
        cam.sceneHandler = handler.gameObject;
        cam.explodeSpeed = 30;
        // Naming RectTransform in the constructor swaps it in as the object's transform, which is
        // why GetComponent finds it; the Image goes on that same object.
        cam.rtZoomArea = new GameObject("ZoomArea", typeof(RectTransform)).GetComponent<RectTransform>();
        cam.imgZoomArea = cam.rtZoomArea.gameObject.AddComponent<Image>();
        ScreenInfo.Reset();
    }

    /// <summary>
    /// Rounding to three places lets float steps compare exactly with values such as 0.5f.
    /// </summary>
    private float[] Explode() => manager.got.Select(v => (float)Math.Round((float)v, 3)).ToArray();

    private void Wheel(float axis, int frames)
    {
        // The axis is set again before each frame, so every one of the frames sees it.
        for (int i = 0; i < frames; i++)
        {
            Host.scrollWheel = axis;
            Host.Frame();
        }
    }

    private void Mouse(float x, float y, bool down)
    {
        Host.mousePosition = new Vector3(x, y, 0);
        Host.mouseButtons[0] = down;
        Host.Frame();
    }

    /// <summary>
    /// Thirty frames with unchanged input, long enough that clicks on either side of them are not
    /// taken as one double click.
    /// </summary>
    private static void Wait(int frames = 30)
    {
        for (int i = 0; i < frames; i++)
            Host.Frame();
    }

    [Fact]
    public void MouseDragOrbitsWheelZoomsInsideTheTargetsBoundsAltWheelExplodes()
    {
        Wait();
        cam.SendMessage("SetDistanceMinMax");
        Camera camera = cam.GetComponent<Camera>();
        // 0.0283 is √8 / 100 rounded to four places; the wheel steps below bear out √8 as the
        // closest distance and 24, half the far plane of 48, as the farthest.
        Assert.Equal((48f, 0.0283), (camera.farClipPlane, Math.Round(camera.nearClipPlane, 4)));

        Mouse(640, 360, true);
        Mouse(685, 390, true);
        Mouse(730, 420, true);      // 90 px right turns 30 degrees (1280/360 = 3), 60 px up 30 down
        Mouse(730, 420, false);
        // The distance stays 10: (-10·cos30°·sin30°, -10·sin30°, -10·cos30°·cos30°) = (-4.33, -5,
        // -7.5).
        Assert.Equal(new Vector3(-4.33f, -5, -7.5f).ToString(), cam.transform.position.ToString());

        // Two half steps in already reach the near limit √8 from 10, and three full steps out stop
        // at 24.
        Wheel(0.5f, 2);
        Assert.Equal(Mathf.Sqrt(8), cam.transform.position.magnitude, 3);
        Wheel(-1, 3);
        Assert.Equal(24, cam.transform.position.magnitude, 3);

        // With Alt held the wheel stops zooming and sends ExplodeModel instead: each step moves
        // the value 0.5 against the wheel's sign and holds it to 0..1, so three -1 steps give 0.5,
        // 1, 1 and three +1 steps give 0.5, 0, 0.
        Host.keys.Add(KeyCode.LeftAlt);
        Wheel(-1, 3);
        Wheel(1, 3);
        Assert.Equal(new[] { 0.5f, 1, 1, 0.5f, 0, 0 }, Explode());
        Assert.Equal(24, cam.transform.position.magnitude, 3);
    }

    [Fact]
    public void OnlyAQuickDoubleClickOnAPartUnderRootSelectsIt()
    {
        Wait();
        // Quick pairs of clicks: the pair at the centre hits Bolt. At x = 830 the ray leans
        // 190/360·tan30° ≈ 0.30 per unit of depth and meets Loose near x = 3, which has no root
        // above it.
        foreach (float x in new[] { 640f, 640, 830, 830 })
        {
            Mouse(x, 360, true);
            Mouse(x, 360, false);
        }
        // This pair is split by waits and so is too slow; only the first centre pair is expected
        // to report Part.
        Wait();
        Mouse(640, 360, true);
        Mouse(640, 360, false);
        Wait();
        Mouse(640, 360, true);
        Assert.Equal(new object[] { part }, handler.got);
    }

    [Fact]
    public void ShiftDragZoomsTheBoxToThePointHitWhichBoundsFurtherZoom()
    {
        Wait();
        cam.SendMessage("SetDistanceMinMax");
        Host.keys.Add(KeyCode.LeftShift);
        Mouse(620, 340, true);
        Mouse(660, 360, true);
        Assert.Equal(new Vector2(80, 40), cam.rtZoomArea.sizeDelta);
        // On release the target moves to the point hit under (660, 360). 20 px is 20/360·tan30° ≈
        // 0.032 per unit of depth, ≈ 0.30 at the box's near face z = -0.5. The camera ends 10 /
        // (1280 / 40) · 0.9 = 0.28125 from that point, the screen width over the box width of 40
        // dividing the old distance of 10.
        Mouse(660, 360, false);
        Assert.Equal(new Vector3(0.3f, 0, -0.5f).ToString(), target.position.ToString());
        Assert.Equal(10 / (1280 / 40f) * 0.9f, Vector3.Distance(cam.transform.position, target.position), 4);
        Assert.Equal(Vector2.zero, cam.rtZoomArea.sizeDelta);

        Host.keys.Clear();
        // Without Shift one wheel step in leaves the distance at 0.28125; the box zoom's distance
        // now acts as the limit.
        Wheel(1, 1);
        Assert.Equal(10 / (1280 / 40f) * 0.9f, Vector3.Distance(cam.transform.position, target.position), 4);

        // A Shift-click without a box leaves the view where it is.
        Vector3 before = cam.transform.position;
        Host.keys.Add(KeyCode.LeftShift);
        Mouse(640, 360, true);
        Mouse(640, 360, false);
        Assert.Equal((before, new Vector3(0.3f, 0, -0.5f).ToString()), (cam.transform.position, target.position.ToString()));
    }

    [Fact]
    public void IsoDistanceCollisionResetAndModelLoad()
    {
        Host.Frame();
        // 12 at a 45° pitch gives a height of 12·sin45° ≈ 8.49 and 8.49 across, split as (6, -6)
        // by a 45° turn; CamDistance 4 keeps that direction, giving (2, 2.83, -2), and
        // CollisionReset brings back the 12.
        cam.SendMessage("SetISODistance", 12f);
        Assert.Equal(new Vector3(6, 8.49f, -6).ToString(), cam.transform.position.ToString());
        cam.SendMessage("CamDistance", 4f);
        Assert.Equal(new Vector3(2, 2.83f, -2).ToString(), cam.transform.position.ToString());
        cam.SendMessage("CollisionReset");
        Assert.Equal(new Vector3(6, 8.49f, -6).ToString(), cam.transform.position.ToString());

        // The explode value comes out at 0.5 again after OnModelLoaded, so loading a model is
        // expected to reset it to 0.
        Host.keys.Add(KeyCode.LeftAlt);
        Wheel(-1, 1);
        cam.SendMessage("OnModelLoaded");
        Wheel(-1, 1);
        Assert.Equal(new[] { 0.5f, 0.5f }, Explode());
    }

    [Fact]
    public void OnAndroidPinchZoomsSidewaysPinchExplodesDragOrbitsDoubleTapSelects()
    {
        // Set before the first frame; from here on the test drives the camera by touches only.
        Host.platform = RuntimePlatform.Android;
        Wait();
        cam.SendMessage("SetDistanceMinMax");
        // On this platform the near plane is expected at √8 / 5 ≈ 0.566, rather than the √8 / 100
        // of the mouse test.
        Assert.Equal(Mathf.Sqrt(8) / 5, cam.GetComponent<Camera>().nearClipPlane, 4);

        Touch T(float x, float y, TouchPhase phase, int taps = 1) =>
            new Touch { position = new Vector2(x, y), phase = phase, tapCount = taps };
        void Frame(params Touch[] touches)
        {
            Host.touches = touches;
            Host.Frame();
        }

        // Two fingers 100 px apart spread to 200 px: the distance goes from 10 to 10 · 100 / 200 =
        // 5.
        Frame(T(640, 310, TouchPhase.Began), T(640, 410, TouchPhase.Began));
        Frame(T(640, 260, TouchPhase.Moved), T(640, 460, TouchPhase.Moved));
        Assert.Equal(5, cam.transform.position.magnitude, 3);

        // The first finger lifts; the other one then drags on from where it is.
        Frame(T(640, 260, TouchPhase.Ended), T(640, 460, TouchPhase.Stationary));
        // 90 px right turns 30°, as with the mouse: 5·(-sin30°, 0, -cos30°) = (-2.5, 0, -4.33).
        Frame(T(730, 460, TouchPhase.Moved));
        Assert.Equal(new Vector3(-2.5f, 0, -4.33f).ToString(), cam.transform.position.ToString());

        // Sideways pinches, 200 → 400 px and then 200 → 600 px, send explode values climbing from
        // 0 to 1 and leave the distance at 5.
        Frame(T(500, 360, TouchPhase.Began), T(700, 360, TouchPhase.Began));
        Frame(T(400, 360, TouchPhase.Moved), T(800, 360, TouchPhase.Moved));
        Frame(T(500, 360, TouchPhase.Began), T(700, 360, TouchPhase.Began));
        Frame(T(300, 360, TouchPhase.Moved), T(900, 360, TouchPhase.Moved));
        Assert.Equal(new[] { 0, 0.5f, 0.5f, 1 }, Explode());
        Assert.Equal(5, cam.transform.position.magnitude, 3);

        // A pinch that begins sideways and turns upright zooms from where it began.
        Frame(T(540, 360, TouchPhase.Began), T(740, 360, TouchPhase.Began));
        Frame(T(640, 210, TouchPhase.Moved), T(640, 510, TouchPhase.Moved));
        // From 200 px sideways at the start to 300 px upright: 5 · 200 / 300 ≈ 3.33.
        Assert.Equal(5 * 200 / 300f, cam.transform.position.magnitude, 3);

        // A touch with a tap count of 2 at the centre, over Bolt, is expected to report Part.
        Frame(T(640, 360, TouchPhase.Began, 2));
        Frame(T(640, 360, TouchPhase.Stationary, 2));
        Assert.Equal(new object[] { part }, handler.got);
    }
}
