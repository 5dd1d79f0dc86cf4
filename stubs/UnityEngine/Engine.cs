// Stand-in for the Unity engine's player loop, with the small entry that a host drives it through.
// A host registers a builder for each scene, loads one, marks prefabs and runs frames; the engine
// runs Awake, Start, Update and coroutines in scene order, and applies Destroy and LoadLevel at the
// end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
        private static string _pendingLevel;
        internal static bool building;
        internal static int frameCount;

        /// <summary>Set by Application.Quit; the host stops after the frame.</summary>
        public static bool QuitRequested { get; set; }

        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        /// <summary>Replaces the scene at once: the builder makes its objects, then every active
        /// component gets Awake in scene order.</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in Roots.ToArray()) Kill(root);
            Roots.Clear();
            Application.loadedLevelName = name;
            building = true;
            try { Scenes[name](); }
            finally { building = false; }
            foreach (var root in Roots.ToArray()) AwakeTree(root);
        }

        /// <summary>Takes the object out of the scene: it is kept for Instantiate only.</summary>
        public static void MarkPrefab(GameObject go)
        {
            RemoveRoot(go);
        }

        /// <summary>One frame: Start where due, Update, coroutines, then Destroy and LoadLevel; true
        /// when it ended by loading a scene. While a request is in flight the frame also takes its
        /// real time, so that the answer can come.</summary>
        public static bool Frame()
        {
            if (WWW.Pending > 0) Thread.Sleep(1000 / 30);
            frameCount++;
            Time.time = frameCount * Time.deltaTime;
            var behaviours = ActiveBehaviours();
            foreach (var mb in behaviours.Where(mb => !mb.started))
            {
                if (!Alive(mb)) continue;
                mb.started = true;
                Invoke(mb, "Start", null);
            }
            foreach (var mb in behaviours.Where(mb => mb.started)) if (Alive(mb)) Invoke(mb, "Update", null);
            foreach (var coroutine in ActiveBehaviours().SelectMany(mb => mb.coroutines).ToArray())
                if (coroutine.Ready) coroutine.Step();
            Input.EndFrame();
            foreach (var obj in DestroyQueue.ToArray()) Kill(obj);
            DestroyQueue.Clear();
            if (_pendingLevel != null)
            {
                var level = _pendingLevel;
                _pendingLevel = null;
                LoadScene(level);
                return true;
            }
            return false;
        }

        /// <summary>Every active object of the scene, parents before children, in scene order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return Roots.ToArray().SelectMany(Walk).Where(go => go.activeInHierarchy);
        }

        internal static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var descendant in Walk(child.gameObject)) yield return descendant;
        }

        internal static void AddRoot(GameObject go)
        {
            go.inScene = true;
            Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.inScene = false;
            Roots.Remove(go);
        }

        internal static void LoadLevelAtEndOfFrame(string name)
        {
            _pendingLevel = name;
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            DestroyQueue.Add(obj);
        }

        private static void Kill(Object obj)
        {
            var component = obj as Component;
            if (component != null)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                var mb = component as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                return;
            }
            var go = (GameObject)obj;
            foreach (var each in Walk(go).ToArray())
            {
                each.destroyed = true;
                foreach (var mb in each.components.OfType<MonoBehaviour>()) mb.StopAllCoroutines();
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            else RemoveRoot(go);
        }

        internal static void Enter(GameObject clone)
        {
            AddRoot(clone);
            AwakeTree(clone);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (building) return;
            foreach (var each in Walk(go).Where(each => each.activeInHierarchy).ToArray())
                foreach (var mb in each.components.OfType<MonoBehaviour>().ToArray()) Awake(mb);
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb == null || mb.awoken) return;
            mb.awoken = true;
            Invoke(mb, "Awake", null);
        }

        private static bool Alive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.gameObject.activeInHierarchy;
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            return SceneObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Calls a method by name on a script, looking through its base classes for private
        /// ones as the engine does. A method with one parameter gets the value.</summary>
        internal static void Invoke(MonoBehaviour mb, string methodName, object value)
        {
            var method = FindMethod(mb.GetType(), methodName);
            if (method == null) return;
            var parameters = method.GetParameters();
            var args = parameters.Length == 0
                ? new object[0]
                : new[] { value == null || parameters[0].ParameterType.IsInstanceOfType(value)
                    ? value : Convert.ChangeType(value, parameters[0].ParameterType) };
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, an exception in a script is logged and the frame goes on.
                Debug.Log(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName)
        {
            var key = type.FullName + ":" + methodName;
            MethodInfo method;
            if (Methods.TryGetValue(key, out method)) return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            Methods[key] = method;
            return method;
        }

        /// <summary>Copies an object with its children and components; references inside the copied
        /// tree point at the copies, as the engine does for a prefab.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, map);
            foreach (var component in map.Values.OfType<MonoBehaviour>())
                foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var value = field.GetValue(component) as Object;
                    Object copy;
                    if (value != null && map.TryGetValue(value, out copy)) field.SetValue(component, copy);
                }
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag };
            RemoveRoot(go);
            if (!original.activeSelf) go.SetActive(false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            go.transform.eulerAngles = original.transform.eulerAngles;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var component in original.components)
            {
                var copy = component.CloneFor(go);
                go.components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in original.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parent = go.transform;
            }
            return go;
        }
    }
}
