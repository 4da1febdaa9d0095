// Stand-in for the Unity engine: objects, components, the scene and its frame, with only the
// members that the game, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Unlike Unity, which destroys at the end of the frame and takes children and components
        /// too, this removes only a GameObject from the scene list at once; destroying a component
        /// does nothing.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                Scene.objects.Remove(go);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        /// <summary>Copies a GameObject with copies of its components into the scene.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Unlike Unity, children are not copied and position and rotation are ignored;
            // components are shallow copies that get Awake and Start again.
            GameObject source = original as GameObject;
            GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
            foreach (Component c in source.components.Skip(1))
            {
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b)
                    b.awoken = b.started = false;
                copy.components.Add(clone);
            }
            return copy as T;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Scene.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is MonoBehaviour)
                SerializedDefaults(component);
            components.Add(component);
            return component;
        }

        /// <summary>Unity's inspector gives public arrays, lists and strings an empty value, never null.</summary>
        static void SerializedDefaults(object component)
        {
            foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(component) != null)
                    continue;
                if (f.FieldType == typeof(string))
                    f.SetValue(component, "");
                else if (f.FieldType.IsArray)
                    f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(component, Activator.CreateInstance(f.FieldType));
            }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value)
                Animator.queue.RemoveAll(e => e.animator.gameObject == this);
        }

        /// <summary>Calls the named method, public or not, on each behaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            // Unity by default logs an error when no behaviour has the method; here nothing is
            // called and nothing is logged.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                b.Call(methodName);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here, where Unity throws.
            return Scene.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>This object and all below it, parents before children.</summary>
        public IEnumerable<Transform> Walk()
        {
            return new[] { this }.Concat(children.ToList().SelectMany(c => c.Walk()));
        }

        public void SetAsFirstSibling()
        {
            if (parent == null)
                return;
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (parent == null)
                return;
            parent.children.Remove(this);
            parent.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { routine = routine };
            Scene.coroutines.Add(co);
            return co;
        }

        /// <summary>Finds the method by name through the class hierarchy, public or not, as Unity does.</summary>
        internal object Call(string methodName, params object[] args)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (m != null && m.GetParameters().Length == args.Length)
                {
                    try
                    {
                        return m.Invoke(this, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                        return null;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>The loaded scene and the engine's frame.</summary>
    public static class Scene
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Component, FieldInfo), object> syncedValues = new Dictionary<(Component, FieldInfo), object>();

        /// <summary>Destroys every object but those kept by DontDestroyOnLoad, and all below them.</summary>
        public static void Load()
        {
            objects.RemoveAll(o => !Kept(o));
            Animator.queue.RemoveAll(e => !objects.Contains(e.animator.gameObject));
        }

        static bool Kept(GameObject o)
        {
            return o.kept || (o.transform.parent != null && Kept(o.transform.parent.gameObject));
        }

        /// <summary>Empties the world, as a new start of the program.</summary>
        public static void Clear()
        {
            Networking.NetworkServer.Clear();
            objects.Clear();
            coroutines.Clear();
            syncedValues.Clear();
            Animator.queue.Clear();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>().ToList())
                .Where(b => objects.Contains(b.gameObject) && b.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Awake, Start, Update, one step of each coroutine, then the SyncVar hooks of the values
        /// that changed since the last frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled))
                b.Call("Update");
            // Each coroutine advances one step a frame whatever it yields, unlike Unity, which
            // honours yield instructions such as WaitForSeconds and stops a behaviour's coroutines
            // when its object is deactivated or destroyed.
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.routine.MoveNext())
                    coroutines.Remove(co);
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (FieldInfo f in b.GetType().GetFields())
                {
                    Networking.SyncVarAttribute sync = f.GetCustomAttribute<Networking.SyncVarAttribute>();
                    if (sync?.hook == null)
                        continue;
                    object value = f.GetValue(b);
                    if (syncedValues.TryGetValue((b, f), out object last) && !Equals(last, value))
                        b.Call(sync.hook, value);
                    syncedValues[(b, f)] = value;
                }
            }
        }
    }
}
