// Stand-in for the Unity engine (not the engine itself): the object model that the game's scripts
// use. GameObject, Component, Transform and MonoBehaviour with components by type, the Transform
// tree, Instantiate, Destroy, SendMessage and coroutines. No rendering, physics or editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Comparing with null does not treat a destroyed object as null here, unlike Unity, whose ==
    /// reports destroyed objects as equal to null.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var clone = Engine.Clone((GameObject)original);
            clone.name = original.name + "(Clone)";
            // The rotation argument is ignored in this stub, whereas Unity gives the clone that
            // rotation.
            clone.transform.position = position;
            Engine.Enter(clone);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyAtEndOfFrame(obj);
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return Engine.SceneObjects().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        private bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.AddRoot(this);
        }

        public Transform transform { get; private set; }

        public string tag = "Untagged";

        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !_active) return false;
                return transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            // OnEnable and OnDisable are never called here, unlike Unity, which calls them when an
            // object is activated or deactivated.
            if (value) Engine.AwakeTree(this);
            else foreach (var mb in Engine.Walk(this).SelectMany(go => go.components.OfType<MonoBehaviour>())) mb.StopAllCoroutines();
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return Engine.Walk(this).Where(go => go == this || go.activeInHierarchy)
                .Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (!Engine.building && activeInHierarchy) Engine.Awake(component as MonoBehaviour);
            return component;
        }

        /// <summary>Calls the method by name, private ones too, on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no script defines is passed over silently here; Unity's
            // SendMessage by default requires a receiver and logs an error when there is none.
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) Engine.Invoke(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(go => go.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.SceneObjects().FirstOrDefault(go => go.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            gameObject.SendMessage(methodName, value);
        }

        /// <summary>An engine component is copied field by field; scripts override this.</summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null) _parent.children.Remove(this);
                else Engine.RemoveRoot(gameObject);
                // The local position is kept, so the world position moves, whereas Unity's parent
                // setter keeps the world position and works out a new local one.
                _parent = value;
                if (value != null) value.children.Add(this);
                else Engine.AddRoot(gameObject);
            }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>Looks among the direct children only.</summary>
        public Transform FindChild(string name)
        {
            return children.FirstOrDefault(t => t.name == name);
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        /// <summary>World position; rotation is not taken into account.</summary>
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                var scale = _parent.lossyScale;
                var offset = value - _parent.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, owner = this };
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in coroutines) coroutine.done = true;
            coroutines.Clear();
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>A script is made anew and gets the public field values, as the engine copies
        /// serialized fields; private state starts from the field initializers.</summary>
        internal override Component CloneFor(GameObject owner)
        {
            var copy = (MonoBehaviour)Activator.CreateInstance(GetType());
            copy.gameObject = owner;
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(copy, field.GetValue(this));
            return copy;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        private double _resumeAt;
        private int _frame;
        private WWW _request;

        internal bool Ready
        {
            get
            {
                return !done && Engine.frameCount > _frame && Time.time + 1e-4 >= _resumeAt &&
                       (_request == null || _request.isDone);
            }
        }

        /// <summary>Runs the routine to its next yield and notes what it waits on.</summary>
        internal void Step()
        {
            _frame = Engine.frameCount;
            if (!routine.MoveNext())
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            var wait = routine.Current as WaitForSeconds;
            _resumeAt = wait == null ? 0 : Time.time + wait.seconds;
            // A yielded Coroutine is not waited on here: the routine resumes the next frame,
            // whereas Unity resumes it only after that coroutine has ended.
            _request = routine.Current as WWW;
        }
    }
}
