// Stand-in for the Unity engine's player loop, scene loading and renderer: a plain replacement that
// runs the game's scripts frame by frame on .NET, not the engine. The host (the start or a test)
// registers the scenes, steps the frames with the input for each, and asks for a text dump of what
// the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scripts' lifecycle, frames, coroutines, trigger contacts and scene loads.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<MonoBehaviour> building;
        private static string sceneToLoad;
        private static AsyncOperation loadOperation;
        private static int frameCount;

        public static string activeSceneName { get; private set; } = "";

        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// The builder creates the scene's objects and sets their fields, as a scene file would.
        /// </summary>
        public static void RegisterScene(string sceneName, Action builder)
        {
            scenes[sceneName] = builder;
        }

        internal static bool HasScene(string sceneName)
        {
            return sceneName != null && scenes.ContainsKey(sceneName);
        }

        internal static AsyncOperation RequestLoad(string sceneName)
        {
            if (!HasScene(sceneName))
            {
                Debug.LogError("Сцена не зарегистрирована: " + sceneName);
                return null;
            }

            sceneToLoad = sceneName;
            loadOperation = new AsyncOperation();
            return loadOperation;
        }

        /// <summary>
        /// One frame of the given length, with these buttons down and this mouse move.
        /// </summary>
        public static void Step(float seconds, ICollection<ButtonControl> down = null, Vector2 mouseDelta = default)
        {
            frameCount++;
            ButtonControl.Advance(down);
            Mouse.current.delta.value = mouseDelta;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;

            List<MonoBehaviour> scripts = Scripts();
            scripts.ForEach(s => Run(s, null));
            scripts.ForEach(s => Run(s, "Update"));
            TouchTriggers();

            foreach (Coroutine routine in coroutines.ToArray())
            {
                if (routine.stopped || routine.lastFrame == frameCount)
                {
                    continue;
                }

                routine.wait -= Time.deltaTime;
                if (routine.wait <= 0f)
                {
                    Advance(routine);
                }
            }

            coroutines.RemoveAll(c => c.stopped);
            scripts.ForEach(s => Run(s, "LateUpdate"));
            DestroyQueued();

            if (sceneToLoad != null)
            {
                LoadNow();
            }
        }

        /// <summary>
        /// Destroys every object, stops everything and clears the engine's static state and
        /// PlayerPrefs, so that a test starts as a fresh run.
        /// </summary>
        public static void Reset()
        {
            objects.ToList().ForEach(DestroyNow);
            doomed.Clear();
            coroutines.Clear();
            sceneToLoad = null;
            activeSceneName = "";
            quitRequested = false;
            // Twice, so that no button is down now or the frame before.
            ButtonControl.Advance(null);
            ButtonControl.Advance(null);
            Time.timeScale = 1f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            AudioListener.volume = 1f;
            QualitySettings.vSyncCount = 1;
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The renderer's stand-in: what the screen shows, as text.
        /// </summary>
        public static string Dump()
        {
            StringBuilder text = new StringBuilder("Сцена: " + activeSceneName + "\n");

            foreach (GameObject root in objects.Where(o => o.transform.parent is null))
            {
                DumpObject(text, root, 1);
            }

            text.Append("Курсор: " + Cursor.lockState + (Cursor.visible ? ", виден" : ", скрыт"));
            text.Append("; timeScale " + Time.timeScale + "; громкость " + AudioListener.volume);
            text.Append("; vSyncCount " + QualitySettings.vSyncCount + "\n");
            return text.ToString();
        }

        private static void DumpObject(StringBuilder text, GameObject gameObject, int depth)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            text.Append(' ', depth * 2).Append(gameObject.name);

            foreach (Component component in gameObject.components)
            {
                string description = component.Describe();
                if (description != null)
                {
                    text.Append(" | ").Append(description);
                }
            }

            text.Append('\n');

            foreach (Transform child in gameObject.transform.children)
            {
                DumpObject(text, child.gameObject, depth + 1);
            }
        }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour script)
            {
                if (building != null)
                {
                    building.Add(script);
                }
                else
                {
                    Refresh(script);
                }
            }
        }

        /// <summary>
        /// Awake once the object is first active; OnEnable each time the script becomes enabled
        /// and active; a deactivated object's coroutines stop.
        /// </summary>
        internal static void Refresh(MonoBehaviour script)
        {
            if (building != null || script.destroyed)
            {
                return;
            }

            bool active = script.gameObject.activeInHierarchy;

            if (active && !script.awoken)
            {
                script.awoken = true;
                Call(script, "Awake");
            }

            if (!active)
            {
                StopCoroutines(script);
            }

            bool live = active && script.enabled;
            if (live != script.live)
            {
                script.live = live;
                if (live)
                {
                    Call(script, "OnEnable");
                }
            }
        }

        internal static void RefreshTree(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour script)
                {
                    Refresh(script);
                }
            }

            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        /// <summary>
        /// Calls a public or private instance method by name; false when the script has none.
        /// An exception is logged, as the engine does, and the frame goes on.
        /// </summary>
        internal static bool Call(MonoBehaviour script, string methodName, params object[] arguments)
        {
            (Type, string) key = (script.GetType(), methodName);

            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                method = key.Item1.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[key] = method;
            }

            if (method == null || method.GetParameters().Length != arguments.Length)
            {
                return false;
            }

            try
            {
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
            }

            return true;
        }

        private static List<MonoBehaviour> Scripts()
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>
        /// Start before the script's first Update, then the method, while enabled and active.
        /// </summary>
        private static void Run(MonoBehaviour script, string methodName)
        {
            if (!script.live || script.destroyed)
            {
                return;
            }

            if (!script.started)
            {
                script.started = true;
                Call(script, "Start");
            }

            if (methodName != null && script.live)
            {
                Call(script, methodName);
            }
        }

        /// <summary>
        /// Each frame that a CharacterController stands in a trigger box, the trigger's scripts get
        /// OnTriggerStay, and OnTriggerExit once when it leaves.
        /// </summary>
        private static void TouchTriggers()
        {
            List<CharacterController> controllers = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<CharacterController>()).ToList();

            foreach (GameObject owner in objects.Where(o => o.activeInHierarchy).ToList())
            {
                foreach (BoxCollider box in owner.components.OfType<BoxCollider>().Where(b => b.isTrigger).ToList())
                {
                    foreach (CharacterController controller in controllers)
                    {
                        string message = null;

                        if (box.Contains(controller.transform.position))
                        {
                            box.contacts.Add(controller);
                            message = "OnTriggerStay";
                        }
                        else if (box.contacts.Remove(controller))
                        {
                            message = "OnTriggerExit";
                        }

                        if (message != null)
                        {
                            owner.components.OfType<MonoBehaviour>().ToList().ForEach(s => Call(s, message, controller));
                        }
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs the routine to its next yield: a yielded IEnumerator runs nested to its end first,
        /// WaitForSeconds waits scaled time and anything else waits one frame.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            coroutine.lastFrame = frameCount;
            coroutine.wait = 0f;

            while (!coroutine.stopped && coroutine.stack.Count > 0)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool more;

                try
                {
                    more = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception);
                    break;
                }

                if (!more)
                {
                    coroutine.stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                }
                else
                {
                    coroutine.wait = (top.Current as WaitForSeconds)?.seconds ?? 0f;
                    return;
                }
            }

            coroutine.stopped = true;
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            coroutines.ForEach(c => c.stopped |= ReferenceEquals(c.owner, owner));
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!(obj is null) && !doomed.Contains(obj))
            {
                doomed.Add(obj);
            }
        }

        private static void DestroyQueued()
        {
            while (doomed.Count > 0)
            {
                Object obj = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }

            if (obj is GameObject gameObject)
            {
                gameObject.transform.children.ToList().ForEach(c => DestroyNow(c.gameObject));
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                objects.Remove(gameObject);
                gameObject.components.ToList().ForEach(DestroyNow);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour script)
                {
                    StopCoroutines(script);

                    if (script.awoken)
                    {
                        Call(script, "OnDestroy");
                    }
                }

                component.gameObject.components.Remove(component);
            }

            obj.destroyed = true;
        }

        /// <summary>
        /// Destroys every root not kept by DontDestroyOnLoad, then builds the scene; its scripts get
        /// Awake and OnEnable after the builder returns, with their fields in place.
        /// </summary>
        private static void LoadNow()
        {
            string sceneName = sceneToLoad;
            sceneToLoad = null;

            objects.Where(o => o.transform.parent is null && !o.kept).ToList().ForEach(DestroyNow);
            activeSceneName = sceneName;
            building = new List<MonoBehaviour>();

            try
            {
                scenes[sceneName]();
            }
            finally
            {
                List<MonoBehaviour> built = building;
                building = null;
                built.ForEach(Refresh);
            }

            loadOperation.isDone = true;
            DestroyQueued();
        }
    }
}
