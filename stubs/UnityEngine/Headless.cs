// Part of the Unity engine stand-in: what the engine itself does, headless. Its public calls drive
// the world as the editor's player would (scene registry, frame step, input, screen dump); the rest
// is the lifecycle and cloning behind them. The world is static: one at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Headless
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static int? pendingScene;
        internal static GameObject pointerUI;
        static int frameCount;

        public static int scene { get; private set; }

        // Destroys everything, prefabs and kept objects too, and reloads PlayerPrefs from their file.
        public static void Reset()
        {
            foreach (GameObject obj in objects.ToArray())
            {
                if (obj.transform.parent == null)
                    Destroy(obj);
            }
            coroutines.Clear();
            invokes.Clear();
            scenes.Clear();
            pendingScene = null;
            pointerUI = null;
            Time.timeScale = 1;
            Time.time = 0;
            AudioListener.volume = 1;
            Random.rng = new System.Random(1);
            PlayerPrefs.data = null;
        }

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        // A prefab: an asset that is cloned but never runs.
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        // Builds objects as a scene holds them: Awake and OnEnable come once all values are set.
        static void Build(Action build)
        {
            int first = objects.Count;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject obj in objects.Skip(first).ToArray())
            {
                if (obj.live)
                    Activate(obj);
            }
        }

        public static void Frame(float seconds = 0.05f)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.onEnabled && !behaviour.started && !behaviour.dead)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            // Only Update runs each frame: FixedUpdate and LateUpdate are never called, unlike
            // Unity.
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.onEnabled && behaviour.started && !behaviour.dead)
                    Call(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.owner.gameObject.live)
                    coroutines.Remove(coroutine);
                else if (coroutine.frame < frameCount && Time.time >= coroutine.resumeAt)
                    Step(coroutine);
            }
            foreach (var invoke in invokes.ToArray())
            {
                if (Time.time < invoke.at)
                    continue;
                invokes.Remove(invoke);
                if (!invoke.owner.dead)
                    Call(invoke.owner, invoke.method);
            }
            if (pendingScene is int index)
            {
                pendingScene = null;
                foreach (GameObject obj in objects.ToArray())
                {
                    if (obj.transform.parent == null && !obj.kept && !obj.prefab)
                        Destroy(obj);
                }
                scene = index;
                Build(scenes[index]);
            }
        }

        // Frames of game time.
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += 0.05f)
                Frame();
        }

        // The Nth active object of that name.
        public static GameObject Find(string name, int n = 1)
        {
            return objects.Where(o => o.live && o.name == name).Skip(n - 1).FirstOrDefault()
                ?? throw new ArgumentException("no active object " + name);
        }

        // A Button's onClick when interactable (false when not), else pointer down and up.
        public static bool Click(string name, int n = 1)
        {
            GameObject obj = Find(name, n);
            Button button = obj.GetComponent<Button>();
            if (button == null)
            {
                Press(name, n, Vector2.zero);
                Release(name, n);
                return true;
            }
            if (!button.interactable)
                return false;
            button.onClick.Invoke();
            return true;
        }

        public static void Press(string name, int n, Vector2 position)
        {
            pointerUI = Find(name, n);
            Input.mousePosition = position;
            foreach (IPointerDownHandler handler in pointerUI.components.OfType<IPointerDownHandler>().ToArray())
                handler.OnPointerDown(new PointerEventData(EventSystem.current) { position = position });
        }

        public static void Release(string name, int n = 1)
        {
            foreach (IPointerUpHandler handler in Find(name, n).components.OfType<IPointerUpHandler>().ToArray())
                handler.OnPointerUp(new PointerEventData(EventSystem.current) { position = Input.mousePosition });
            pointerUI = null;
        }

        // A click on the world: the collider under the screen point gets OnMouseDown.
        public static void Tap(float x, float y)
        {
            pointerUI = null;
            Input.mousePosition = new Vector3(x, y, 0);
            // Only OnMouseDown is sent, whereas a click in Unity would also bring OnMouseUp and
            // OnMouseUpAsButton.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                hit.collider.gameObject.SendMessage("OnMouseDown");
        }

        // Each active Text, Button and shown Image, in the order they were made.
        public static IEnumerable<string> Screen()
        {
            foreach (GameObject obj in objects.Where(o => o.live).ToArray())
            {
                foreach (Component component in obj.components)
                {
                    if (component is Text text)
                        yield return obj.name + ": " + text.text;
                    else if (component is Button button)
                        yield return "[" + obj.name + "]" + (button.interactable ? "" : " (disabled)");
                    else if (component is Image image && image.enabled && image.sprite != null)
                        yield return "<" + obj.name + ": " + image.sprite.name + ">";
                }
            }
        }

        internal static void Activate(GameObject obj)
        {
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                if (!obj.live)
                    return;
                if (behaviour.enabled && !behaviour.onEnabled)
                {
                    behaviour.onEnabled = true;
                    Call(behaviour, "OnEnable");
                }
                if (!obj.live)
                    return;
            }
            foreach (Transform child in obj.transform.children.ToArray())
            {
                if (child.gameObject.live)
                    Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject obj)
        {
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.onEnabled)
                {
                    behaviour.onEnabled = false;
                    Call(behaviour, "OnDisable");
                }
            }
            foreach (Transform child in obj.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void Destroy(GameObject obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj.live)
                Deactivate(obj);
            obj.transform.SetParent(null);
            // No OnDestroy message goes to the behaviours of the destroyed object or its children,
            // unlike Unity.
            Kill(obj);
        }

        static void Kill(GameObject obj)
        {
            obj.destroyed = true;
            objects.Remove(obj);
            behaviours.RemoveAll(b => b.gameObject == obj);
            foreach (Transform child in obj.transform.children)
                Kill(child.gameObject);
        }

        // Calls a message method as Unity does: private ones too, found through base classes.
        internal static void Call(object target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            try
            {
                // A message method that returns IEnumerator, such as a coroutine Start, only has
                // its enumerator made and dropped here, whereas Unity runs it as a coroutine.
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            // Only WaitForSeconds delays past the next frame. A yielded nested IEnumerator or
            // Coroutine is neither run nor waited for, whereas Unity waits until it finishes. A
            // null, a WaitForEndOfFrame or any other value simply resumes on a later frame.
            coroutine.resumeAt = Time.time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            coroutine.frame = frameCount;
            if (!coroutines.Contains(coroutine))
                coroutines.Add(coroutine);
        }

        // Instantiate: the hierarchy is copied, references into it point at the copy, arrays, lists
        // and [Serializable] classes are copied, and the copy wakes once it is whole.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CloneTree(source, parent, map);
            copy.name = source.name + "(Clone)";
            if (position is Vector3 p)
            {
                copy.transform.position = p;
                copy.transform.rotation = rotation;
            }
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);
            }
            building = wasBuilding;
            if (!building && copy.live)
                Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { activeSelf = source.activeSelf, layer = source.layer };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component made = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(made);
                map[component] = made;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                // Only public fields are copied and defaulted, so a private [SerializeField]
                // field, which Unity serializes and copies on Instantiate, keeps whatever its
                // constructor gives.
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    if (Serializable(field.FieldType))
                        yield return field;
                }
            }
        }

        static bool Serializable(Type t)
        {
            return t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)
                || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
                field.SetValue(to, Copy(field.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                        newList.Add(Copy(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType)
                return value;
            object copy = Activator.CreateInstance(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }

        // As Unity's serializer does, a new component's strings, arrays, lists and [Serializable]
        // class fields are never null.
        internal static void Defaults(object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type t = field.FieldType;
                if (field.GetValue(target) != null || depth > 4 || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                    continue;
                if (t == typeof(string))
                    field.SetValue(target, "");
                else if (t.IsArray)
                    field.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else
                {
                    object value = Activator.CreateInstance(t);
                    Defaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }
    }
}
