// Stand-in for the Unity engine (not Unity itself): objects, components, scripts and transforms.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        public string name;
        internal bool destroyed;

        // A destroyed object reads as null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        // Carried out at the end of the frame.
        public static void Destroy(Object o) {
            if (o != null)
                Engine.doomed.Add(o);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null) {
            GameObject g = Copy(original, parent);
            g.transform.position = position;
            g.transform.rotation = rotation;
            return g;
        }

        static GameObject Copy(GameObject original, Transform parent) {
            GameObject g = new GameObject(original.name, parent) { tag = original.tag, active = original.active };
            g.transform.localPosition = original.transform.localPosition;
            g.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components) {
                if (c is Transform)
                    continue;
                // A shallow field copy: references to objects inside the original hierarchy still
                // point at the originals, whereas Unity's Instantiate remaps them to the copies.
                Component copy = (Component)c.MemberwiseClone();
                copy.gameObject = g;
                if (copy is MonoBehaviour m)
                    m.awoken = m.started = false;
                g.components.Add(copy);
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, g.transform);
            return g;
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool active = true;

        /// <summary>
        /// Takes an optional parent, which Unity's GameObject constructor does not, and registers
        /// the object with Engine at once.
        /// </summary>
        public GameObject(string name, Transform parent = null) {
            this.name = name;
            transform = new Transform { gameObject = this, parent = parent };
            parent?.children.Add(transform);
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            // Only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts.
            active = value;
        }

        public T GetComponent<T>() {
            foreach (Component c in components)
                if (c is T found)
                    return found;
            return default;
        }

        public T AddComponent<T>() where T : Component, new() {
            // Awake waits for the next Engine.Frame here, while Unity calls it inside AddComponent
            // on an active object.
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public void SendMessage(string methodName, object value = null) {
            // When no script has a method of that name nothing happens, while Unity's default
            // SendMessage logs an error.
            foreach (Component c in components.ToArray())
                (c as MonoBehaviour)?.Call(methodName, value);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        // Calls a script's method by name, as the engine does; one that returns IEnumerator runs as a
        // coroutine under that name.
        internal object Call(string methodName, object value = null) {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null)
                return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            object result = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            return result is IEnumerator routine ? Run(routine, methodName) : result;
        }

        Coroutine Run(IEnumerator routine, string methodName) {
            Coroutine c = new Coroutine { owner = this, name = methodName, routine = routine, born = Engine.frame };
            if (c.Step())
                Engine.routines.Add(c);
            return c;
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null) => Call(methodName, value) as Coroutine;
        public void StopCoroutine(string methodName) => Stop(c => c.name == methodName);
        public void StopCoroutine(IEnumerator routine) => Stop(c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);
        public void StopAllCoroutines() => Stop(c => true);

        void Stop(System.Predicate<Coroutine> match) {
            foreach (Coroutine c in Engine.routines)
                if (ReferenceEquals(c.owner, this) && match(c))
                    c.done = true;
        }

        public void Invoke(string methodName, float time) {
            // Runs as a coroutine here, so StopAllCoroutines cancels it too, unlike Unity's
            // Invoke.
            StartCoroutine(Later(methodName, time));
        }

        IEnumerator Later(string methodName, float time) {
            yield return new WaitForSeconds(time);
            Call(methodName);
        }
    }

    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; internal set; }
        internal List<Transform> children = new List<Transform>();

        public Vector3 position {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void LookAt(Transform target) {
            LookAt(target.position);
        }

        // The up vector is not used: LookRotation has no roll.
        public void LookAt(Vector3 worldPosition, Vector3 worldUp = default) {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }
}
