// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects, components and behaviours.
// Plain, with Unity's names, and only the members that the game, its plug-ins and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be cloned here: passing a component fails the cast, while
            // Unity clones the component's object and returns the copied component.
            var clone = ((GameObject)original).Clone();
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Player.Awake(clone.Tree().SelectMany(o => o.components).ToList());
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // The component leaves its object at once, while Unity destroys objects at the end of
            // the current frame.
            var component = obj as Component;
            if (component != null) component.gameObject.components.Remove(component);
            else Player.Destroy((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            foreach (var o in ((GameObject)target).Tree()) o.kept = true;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, kept, destroyed;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Player.Enter(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public Light light { get { return GetComponent<Light>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        public T AddComponent<T>() where T : Component
        {
            var component = Attach(Activator.CreateInstance<T>());
            Player.Added(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Player.Scene.FirstOrDefault(o => o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Player.Scene.FirstOrDefault(o => o.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Player.Scene.Where(o => o.tag == tag).ToArray();
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal IEnumerable<GameObject> Tree()
        {
            return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
        }

        internal GameObject Clone()
        {
            // A clone of a clone keeps a single "(Clone)" suffix here, where Unity appends
            // another.
            var copy = new GameObject(name.EndsWith("(Clone)") ? name : name + "(Clone)") { tag = tag };
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1)) copy.Attach(component.Copy());
            foreach (var child in transform.children)
            {
                var childCopy = child.gameObject.Clone();
                childCopy.name = child.gameObject.name;
                childCopy.transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            // Fields are copied shallowly, so an array or list is shared with the original, while
            // Unity gives the copy its own arrays and repoints references into the cloned
            // hierarchy.
            var copy = (Component)MemberwiseClone();
            copy.started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        /// <summary>
        /// A plain world position: moving a parent does not move its children here, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set
            {
                // Setting null throws here, where Unity detaches the object; an earlier parent
                // also keeps this transform in its children list.
                _parent = value;
                value.children.Add(this);
            }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
            set { if (value.magnitude > 0) rotation = Quaternion.LookRotation(value); }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }
    }
}
