// Stand-in for the Unity player's part (not a Unity type): it holds the scene's objects and runs
// frames, and the host program sets the screen, platform, language and input through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Host
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
        }

        private class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> toAwake = new List<Component>();
        private static readonly List<Component> toStart = new List<Component>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<WWW> downloads = new List<WWW>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int frameCount;
        private static int nextScene = -1;

        // What the scripts asked of the host.
        public static int sceneRequested = -1;
        public static bool quit;
        public static readonly List<string> openedUrls = new List<string>();

        // Screen, platform and language; language null follows the current UI culture.
        public static int width = 1280;
        public static int height = 720;
        public static float dpi;
        public static bool fullScreen = true;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage? language;

        // Input: what is held now; Down and Up compare it with the last frame.
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly bool[] mouseButtons = new bool[3];
        public static Vector3 mousePosition;
        public static float scrollWheel;
        public static Touch[] touches = new Touch[0];
        internal static readonly HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        internal static readonly bool[] lastMouseButtons = new bool[3];
        internal static bool inputReset;

        public static void Reset()
        {
            foreach (GameObject go in objects)
                go.destroyed = true;
            objects.Clear();
            toAwake.Clear();
            toStart.Clear();
            toDestroy.Clear();
            routines.Clear();
            timers.Clear();
            downloads.Clear();
            scenes.Clear();
            nextScene = sceneRequested = -1;
            quit = false;
            openedUrls.Clear();
            width = 1280;
            height = 720;
            dpi = 0;
            fullScreen = true;
            platform = RuntimePlatform.LinuxPlayer;
            language = null;
            keys.Clear();
            lastKeys.Clear();
            Array.Clear(mouseButtons);
            Array.Clear(lastMouseButtons);
            mousePosition = Vector3.zero;
            scrollWheel = 0;
            touches = new Touch[0];
            Time.time = 0;
            Time.timeScale = 1;
            Application.targetFrameRate = -1;
            PlayerPrefs.Reload();
            GL.wireframe = false;
            GUI.Reset();
            UnityEngine.UI.InputField.focused = null;
        }

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        internal static void RequestScene(int index) => nextScene = index;

        // Awake and OnEnable of new scripts, Start, Update, coroutines and Invoke timers,
        // OnPreRender and OnPostRender on cameras, OnGUI for the frame's input events and then the
        // repaint, then pending Destroy and scene loads.
        public static void Frame()
        {
            StartNew();
            // Only Update runs in this stub's frame. Unity also calls FixedUpdate and LateUpdate,
            // which scripts never receive here.
            CallAll("Update");
            foreach (Routine r in routines.ToArray())
            {
                // Any yielded value other than a WWW resumes on the next frame, so a
                // WaitForSeconds lasts one frame here, while Unity waits for its time.
                bool ready = r.body.Current is WWW web ? web.isDone : r.frame < frameCount;
                // A routine whose object is inactive is kept and resumes once the object is active
                // again. Unity stops an object's coroutines when it is deactivated.
                if (ready && Alive(r.owner))
                    Step(r);
            }
            foreach (Timer t in timers.Where(t => t.due <= Time.time).ToArray())
            {
                timers.Remove(t);
                if (Alive(t.owner))
                    Call(t.owner, t.method);
            }
            foreach (Camera cam in Scripts().OfType<Camera>().Where(c => c.enabled).ToArray())
            {
                foreach (Component c in cam.gameObject.components.ToArray())
                    Call(c, "OnPreRender");
                foreach (Component c in cam.gameObject.components.ToArray())
                    Call(c, "OnPostRender");
            }
            // Only mouse-button changes and a repaint reach OnGUI. Unity also sends a Layout event
            // before each event and sends keyboard events, which this stub never does.
            for (int b = 0; b < 3; b++)
                if (mouseButtons[b] != lastMouseButtons[b])
                    Gui(mouseButtons[b] ? EventType.MouseDown : EventType.MouseUp, b);
            Gui(EventType.Repaint, 0);
            EndFrame();
        }

        // Runs frames, each after the downloads in flight are done, until a few in a row leave
        // nothing pending.
        public static void RunUntilIdle(int maxFrames = 100000)
        {
            for (int i = 0, idle = 0; i < maxFrames && idle < 3 && !quit; i++)
            {
                Task.WaitAll(downloads.Select(w => w.task).ToArray(), TimeSpan.FromSeconds(30));
                Frame();
                bool busy = toAwake.Count > 0 || routines.Count > 0 || downloads.Any(w => !w.isDone)
                    || (timers.Count > 0 && Time.timeScale > 0);
                idle = busy ? 0 : idle + 1;
            }
        }

        /// <summary>
        /// Only these names are known; other names Unity accepts, such as "a" or "f1", throw here.
        /// </summary>
        private static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>
        {
            ["tab"] = KeyCode.Tab, ["return"] = KeyCode.Return, ["enter"] = KeyCode.KeypadEnter,
            ["escape"] = KeyCode.Escape, ["space"] = KeyCode.Space, ["w"] = KeyCode.W,
            ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["home"] = KeyCode.Home, ["end"] = KeyCode.End,
            ["page up"] = KeyCode.PageUp, ["page down"] = KeyCode.PageDown,
            ["right shift"] = KeyCode.RightShift, ["left shift"] = KeyCode.LeftShift, ["left alt"] = KeyCode.LeftAlt,
        };

        // Unity's key names, as Input.GetKey("left shift") takes them.
        public static KeyCode Key(string name) =>
            keyNames.TryGetValue(name, out KeyCode key) ? key : throw new ArgumentException("Input Key named: " + name + " is unknown");

        public static void PressKeys(params KeyCode[] pressed)
        {
            keys.UnionWith(pressed);
            Frame();
            keys.ExceptWith(pressed);
            Frame();
        }

        // A click as the event system gives it: the mouse goes down for a frame, and on release the
        // object's click handlers run, when it, its object and its canvas groups let a click through.
        public static bool Click(GameObject target, int clickCount = 1)
        {
            mouseButtons[0] = true;
            Frame();
            mouseButtons[0] = false;
            bool through = target && target.activeInHierarchy
                && target.GetComponents<UnityEngine.UI.Selectable>().All(s => s.interactable);
            for (Transform t = target ? target.transform : null; t != null; t = t.parent)
                through &= t.gameObject.GetComponents<CanvasGroup>().All(g => g.interactable && g.blocksRaycasts);
            // The click goes straight to handlers on the given object, wherever the mouse is and
            // whatever covers it. Unity picks the object by raycast and passes the click up to the
            // nearest parent that handles it.
            if (through)
                foreach (EventSystems.IPointerClickHandler handler in target.GetComponents<EventSystems.IPointerClickHandler>())
                    handler.OnPointerClick(new EventSystems.PointerEventData(EventSystems.EventSystem.current) { clickCount = clickCount });
            Frame();
            return through;
        }

        internal static void AddPending(Component c) => toAwake.Add(c);

        internal static void Destroy(Object obj) => toDestroy.Add(obj);

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            timers.Add(new Timer { owner = owner, method = method, due = Time.time + time });

        // Runs to the first yield at once; resumes next frame, or once a yielded WWW is done.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            return m;
        }

        // A copy with its own components and children; references inside the copied tree and
        // UnityEvents are remapped to the copy.
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        if (value is Object o && map.TryGetValue(o, out Object mapped))
                            f.SetValue(c, mapped);
                        else if (value is Events.UnityEventBase e)
                            f.SetValue(c, e.Copy());
                    }
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            go.components.Clear();
            foreach (Component c in original.components.Where(c => !c.destroyed))
            {
                Component copy = (Component)c.Copy();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                if (copy is Transform t)
                {
                    t.children = new List<Transform>();
                    t.SetParent(null);
                }
                else
                {
                    toAwake.Add(copy);
                }
            }
            map[original] = go;
            foreach (Transform child in original.transform.children.ToArray())
                Copy(child.gameObject, map).transform.SetParent(go.transform);
            return go;
        }

        private static bool Alive(Component c) => c && c.gameObject.activeInHierarchy;

        private static IEnumerable<Component> Scripts() => objects.ToArray()
            .Where(go => !go.destroyed && go.activeInHierarchy)
            .SelectMany(go => go.components.ToArray())
            .Where(c => !c.destroyed && !toAwake.Contains(c) && !toStart.Contains(c));

        private static void StartNew()
        {
            // Awake and OnEnable wait for the start of the next frame here. Unity calls them as
            // soon as a component of an active object is created.
            while (toAwake.Any(Alive) || toStart.Any(c => Alive(c) && Enabled(c)))
            {
                foreach (Component c in toAwake.Where(Alive).ToArray())
                {
                    toAwake.Remove(c);
                    toStart.Add(c);
                    Call(c, "Awake");
                    if (Enabled(c))
                        Call(c, "OnEnable");
                }
                foreach (Component c in toStart.Where(c => Alive(c) && Enabled(c)).ToArray())
                {
                    toStart.Remove(c);
                    Call(c, "Start");
                }
            }
        }

        private static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

        private static void CallAll(string method)
        {
            foreach (Component c in Scripts().ToArray())
                if (Enabled(c))
                    Call(c, method);
        }

        private static void Gui(EventType type, int button)
        {
            Event.current = new Event { type = type, button = button, mousePosition = new Vector2(mousePosition.x, height - mousePosition.y) };
            foreach (Component c in Scripts().ToArray())
                if (Enabled(c) && FindMethod(c.GetType(), "OnGUI") != null)
                {
                    GUI.BeginPass();
                    Call(c, "OnGUI");
                }
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        private static void Call(Component c, string method)
        {
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null || m.GetParameters().Length > 0)
                return;
            try
            {
                object result = m.Invoke(c, null);
                if (result is IEnumerator body && c is MonoBehaviour owner)
                    StartCoroutine(owner, body);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(c.GetType().Name + "." + method + ": " + e.InnerException);
            }
        }

        private static void Step(Routine r)
        {
            r.frame = frameCount;
            try
            {
                if (r.body.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Debug.LogError("Coroutine: " + e);
            }
            routines.Remove(r);
        }

        private static void EndFrame()
        {
            // Destroyed objects and components get no OnDisable or OnDestroy call here, though
            // Unity makes both.
            foreach (Object o in toDestroy.ToArray())
            {
                if (o is GameObject go)
                {
                    Kill(go);
                    go.transform.SetParent(null);
                }
                else if (o is Component c && !(o is Transform))
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            toDestroy.Clear();
            if (nextScene >= 0)
            {
                sceneRequested = nextScene;
                nextScene = -1;
                foreach (GameObject go in objects.ToArray())
                    Kill(go);
                routines.Clear();
                timers.Clear();
                if (scenes.TryGetValue(sceneRequested, out Action build))
                    build();
            }
            downloads.RemoveAll(w => w.isDone);
            routines.RemoveAll(r => !r.owner);
            timers.RemoveAll(t => !t.owner);
            Time.time += Time.deltaTime * Time.timeScale;
            frameCount++;
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
            Array.Copy(mouseButtons, lastMouseButtons, 3);
            scrollWheel = 0;
            inputReset = false;
        }

        private static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children)
                Kill(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            objects.Remove(go);
            toAwake.RemoveAll(c => c.gameObject == go);
            toStart.RemoveAll(c => c.gameObject == go);
        }
    }
}
