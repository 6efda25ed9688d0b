// Stand-in for Unity's object model (Unity is not rebuilt): objects, components, transforms,
// behaviours, cameras and box colliders, as the scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name { get => objectName; set => objectName = value; }

        // As in Unity, a destroyed object compares equal to null and tests false.
        private static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Host.Destroy(obj);

        /// <summary>
        /// Only a GameObject can be cloned here: passing a component fails the cast and throws
        /// InvalidCastException, while Unity's Instantiate copies any Object, and for a component
        /// it copies the whole GameObject.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Host.Clone((GameObject)(Object)original);

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            this.components.Add(new Transform { gameObject = this });
            Host.objects.Add(this);
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here; Unity's SetActive also calls OnEnable or OnDisable on the
        /// object's scripts as it turns them on or off.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // A transform type replaces the object's transform, as a RectTransform does in Unity.
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t)
            {
                Transform old = transform;
                t.position = old.position;
                t.rotation = old.rotation;
                t.localScale = old.localScale;
                t.SetParent(old.parent);
                old.SetParent(null);
                foreach (Transform child in old.children.ToArray())
                    child.SetParent(t);
                components[0] = t;
            }
            else
            {
                components.Add(c);
                Host.AddPending(c);
            }
            return c;
        }

        internal T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        // Self and active children, depth first.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy)
            {
                found.AddRange(GetComponents<T>());
                foreach (Transform child in transform.children)
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        // "/A/B" starts at a root object; a plain name finds any active object of that name.
        public static GameObject Find(string path)
        {
            string[] names = path.TrimStart('/').Split('/');
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != names[0])
                    continue;
                if (path.StartsWith("/") && go.transform.parent != null)
                    continue;
                Transform t = names.Length == 1 ? go.transform : go.transform.Find(string.Join("/", names.Skip(1)));
                if (t != null)
                    return t.gameObject;
            }
            return null;
        }

        // Calls the method of that name on every script of the object, public or private.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = Host.FindMethod(c.GetType(), methodName);
                if (m == null || c.destroyed)
                    continue;
                received = true;
                try
                {
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObject.SendMessage(methodName, value, options);
    }

    // Position and rotation are kept in world space; moving a parent does not move its children.
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 lossyScale
        {
            get
            {
                if (parent == null)
                    return localScale;
                Vector3 p = parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.gameObject.destroyed && c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);

        public void StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Host.FindMethod(GetType(), methodName).Invoke(this, null));
    }

    // A perspective camera with a 60 degree vertical field of view that fills the screen.
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public static Camera main => Host.objects
            .Where(go => !go.destroyed && go.activeInHierarchy && go.tag == "MainCamera")
            .Select(go => go.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.enabled);

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float half = pixelHeight / 2f;
            float tan = (float)Math.Tan(Math.PI / 6);
            Vector3 dir = new Vector3((p.x - pixelWidth / 2f) / half * tan, (p.y - half) / half * tan, 1);
            // The ray starts at the camera's own position, while Unity's ScreenPointToRay starts
            // it on the near clip plane.
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // The nearest box collider that the ray meets, on a layer in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0)
                    continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    float t = Enter(ray, box);
                    // A ray that starts inside a box meets it at distance 0 here, while Unity's
                    // raycast does not report a collider that contains the ray's origin.
                    if (t >= 0 && t <= best)
                    {
                        best = t;
                        found = true;
                        // Only transform and point are set; Unity's RaycastHit also carries the
                        // distance, normal and collider of the hit.
                        hit = new RaycastHit { transform = box.transform, point = ray.GetPoint(t) };
                    }
                }
            }
            return found;
        }

        // The ray is taken into the box's own space, where the box is axis aligned.
        private static float Enter(Ray ray, BoxCollider box)
        {
            Quaternion inverse = Quaternion.Inverse(box.transform.rotation);
            Vector3 scale = box.transform.lossyScale;
            Vector3 o = inverse * (ray.origin - box.transform.position);
            Vector3 d = inverse * ray.direction;
            float[] origin = { o.x / scale.x - box.center.x, o.y / scale.y - box.center.y, o.z / scale.z - box.center.z };
            float[] dir = { d.x / scale.x, d.y / scale.y, d.z / scale.z };
            float[] half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
            float near = 0, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (dir[i] == 0)
                {
                    if (Math.Abs(origin[i]) > half[i])
                        return -1;
                    continue;
                }
                float a = (-half[i] - origin[i]) / dir[i];
                float b = (half[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near <= far ? near : -1;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene changes at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
    }
}
