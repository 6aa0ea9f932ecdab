// Stand-in for the Unity engine (UnityEngine): the object model the game's scripts use.
// Only the members that src/ and the other stand-ins call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => id;

        public static GameObject Instantiate(GameObject original, Transform parent = null) =>
            Engine.Instantiate(original, parent, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null) =>
            Engine.Instantiate(original, parent, position);

        public static void Destroy(GameObject obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly Func<GameObject> prefab;
        internal bool dontDestroy;
        internal event Action destroyedEvent;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        /// <summary>A registered prefab: not in any scene, Instantiate builds a live copy.</summary>
        internal GameObject(string name, Func<GameObject> prefab)
        {
            this.name = name;
            this.prefab = prefab;
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Added(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Only an exact name matches in this stub, unlike Unity, which also reads a name
        /// containing '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name);

        internal void OnDestroyed(Action action)
        {
            if (destroyed) action();
            else destroyedEvent += action;
        }

        internal void Destroyed()
        {
            destroyed = true;
            destroyedEvent?.Invoke();
            destroyedEvent = null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object waitFor;
        internal int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(new Coroutine(this, routine));
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent => parentTransform;

        internal Transform root => parentTransform == null ? this : parentTransform.root;

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>World position: nested transforms follow the parent's position and scale (rotation is only a value).</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 offset = value - parentTransform.position, scale = parentTransform.lossyScale;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        static float Divide(float value, float scale) => scale == 0 ? 0 : value / scale;

        /// <summary>Keeps the local values, as Instantiate with a parent does.</summary>
        public void SetParent(Transform newParent)
        {
            // Unity's SetParent(parent) keeps the world position and changes the local one; this
            // stub keeps the local values instead.
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>
        /// Only direct children are searched in this stub, unlike Unity, which also follows a '/'
        /// path to deeper children.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(t => t.name == name);
    }
}
