// Stand-in for Unity's object model (UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, ScriptableObject, the yield instructions and the script attributes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => !(o is null) && !o.destroyed;

        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Compares references only, so a destroyed object is not Equals to null here, whereas
        /// Unity's Equals treats a destroyed object as equal to null, as the == operator does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Destroys at the end of the frame, or t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0) => Engine.doomed.Add((obj, Time.time + t));
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>Keeps the object's root through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root of any object it is given, whereas Unity keeps only root GameObjects
            // or components on them, and only warns when given a child.
            go.transform.root.gameObject.kept = true;
        }

        /// <summary>Copies a GameObject with its children and components; references inside the copy point
        /// at the copy's own parts.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Anything that is not a GameObject is cast to Component, so instantiating a
            // ScriptableObject throws InvalidCastException here, unlike Unity, which copies it.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(source, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            // Every instance field is carried over, including private and non-serialized ones, and
            // plain class references are shared rather than deep-copied; Unity copies only
            // serialized fields and gives the others their initial values.
            foreach (var component in copies.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                         System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        field.SetValue(component, CopyValue(field.GetValue(component), copies));
                (component as MonoBehaviour)?.ResetScript();
            }
            return (T)copies[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelf = source.activeSelf;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            copies[source] = go;
            copies[source.transform] = go.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)component.MemberwiseClone();
                copy.Attach(go);
                copies[component] = copy;
            }
            foreach (var child in source.transform.children)
                Copy(child.gameObject, copies).transform.SetParent(go.transform, false);
            return go;
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object o:
                    return copies.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++)
                        arrayCopy.SetValue(CopyValue(arrayCopy.GetValue(i), copies), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(CopyValue(item, copies));
                    return listCopy;
                case IDictionary dictionary:
                    var dictionaryCopy = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry entry in dictionary) dictionaryCopy[entry.Key] = CopyValue(entry.Value, copies);
                    return dictionaryCopy;
                default:
                    return value;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when a tag that is not defined is
        /// set.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted, unlike Unity, which rejects layers outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds first the components that the type's RequireComponent attributes name.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.requiredComponent) is null) AddComponent(require.requiredComponent);
            var component = (Component)Activator.CreateInstance(type);
            component.Attach(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, found);
        }

        /// <summary>Looks at the object itself first, then up its parents.</summary>
        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, unlike Unity's GetComponentInParent<T>(), which
            // returns components on active objects only.
            for (var t = transform; !(t is null); t = t.parent)
                foreach (var c in t.gameObject.components.OfType<T>()) return c;
            return default;
        }

        /// <summary>Finds an active object of the scene by name.</summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        /// <summary>Calls the named method, private ones too, on every script of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var script in components.OfType<MonoBehaviour>().ToArray())
                Engine.Call(script, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        internal void Attach(GameObject go)
        {
            gameObject = go;
            go.components.Add(this);
        }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so setting it calls neither OnEnable nor OnDisable, unlike Unity's
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal class Routine
        {
            public IEnumerator body;
            public float wakeTime;
            public int frame;
            public bool endOfFrame;
        }

        internal class Invocation
        {
            public string method;
            public float due;
            public float rate;
        }

        internal bool awoken;
        internal bool started;
        internal List<Routine> routines = new List<Routine>();
        internal List<Invocation> invocations = new List<Invocation>();

        internal void ResetScript()
        {
            awoken = started = false;
            routines = new List<Routine>();
            invocations = new List<Invocation>();
        }

        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { body = routine };
            if (Advance(r)) routines.Add(r);
            return new Coroutine();
        }

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName, 0).Invoke(this, null));

        public void Invoke(string methodName, float time) =>
            invocations.Add(new Invocation { method = methodName, due = Time.time + time });

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
            invocations.Add(new Invocation { method = methodName, due = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke() => invocations.Clear();

        public static void print(object message) => Debug.Log(message);

        bool Advance(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            object yielded = r.body.Current;
            r.frame = Engine.frameCount;
            r.endOfFrame = yielded is WaitForEndOfFrame;
            // Any other yielded value waits only one frame, including a Coroutine or a nested
            // IEnumerator, unlike Unity, which waits until the nested routine ends.
            r.wakeTime = Time.time + (yielded is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }

        /// <summary>Resumes the routines that are due: those waiting for the end of the frame, or the others.</summary>
        internal void RunRoutines(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.endOfFrame != endOfFrame || (!endOfFrame && (r.frame == Engine.frameCount || r.wakeTime > Time.time)))
                    continue;
                bool goesOn;
                try { goesOn = Advance(r); }
                catch (Exception e) { Debug.LogException(e); goesOn = false; }
                if (!goesOn) routines.Remove(r);
            }
        }

        internal void RunInvocations()
        {
            foreach (var invocation in invocations.ToArray())
            {
                if (invocation.due > Time.time) continue;
                if (invocation.rate > 0) invocation.due += invocation.rate;
                else invocations.Remove(invocation);
                Engine.Call(this, invocation.method, null);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parent is null ? this : parent.root;
        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            rotation = worldRotation;
            Vector3 parentScale = parent is null ? Vector3.one : parent.lossyScale;
            localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches direct children by name only, whereas Unity's Find also accepts a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        public Transform FindChild(string name) => Find(name);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable runs, unlike Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type requiredComponent;
        public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
    }

    public class CreateAssetMenu : Attribute { }
    public class HideInInspector : Attribute { }

    public class Header : Attribute
    {
        public Header(string header) { }
    }

    public class Range : Attribute
    {
        public Range(float min, float max) { }
    }
}
