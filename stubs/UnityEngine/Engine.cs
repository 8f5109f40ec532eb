// Stand-in for the engine's player loop: the host's one entry (Reset, Step, input, quit) and the object registry behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        private static int frame;
        private static GameObject pressed;

        // Application.OpenURL prints here; Debug.Log* writes to Log when it is set.
        public static TextWriter Out { get; set; } = Console.Out;
        public static TextWriter Log { get; set; }

        internal static bool InStep { get; private set; }
        internal static IEnumerable<GameObject> Objects => objects.ToArray();

        // Forgets the previous run entirely; objects are dropped without messages, as when the program ends.
        public static void Reset(string persistentDataPath, int seed)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            frame = 0;
            pressed = null;
            InStep = false;
            Time.Reset();
            Input.Reset();
            Random.Seed(seed);
            Application.persistentDataPath = persistentDataPath;
            Application.targetFrameRate = -1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.Load();
            DG.Tweening.TweenEngine.Reset();
            TrashMan.ResetPools();
            TabTale.Plugins.PSDK.PSDKMgr.Reset();
            Social.Reset();
            UnityEngine.Purchasing.StoreController.Reset();
        }

        // The program's end switches every behaviour off (OnDisable), then writes the saves.
        public static void Quit()
        {
            // Unity also sends OnApplicationQuit and tears down the scene with OnDestroy when the
            // program ends. This stub sends neither: it gives only OnDisable, then saves the
            // preferences.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                Disable(mb);
            }
            PlayerPrefs.Save();
        }

        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
        public static void MouseButtonDown() => Input.Press(true);
        public static void MouseButtonUp() => Input.Press(false);
        public static void KeyDown(KeyCode key) => Input.PressKey(key);

        public static void SetInternetReachable(bool reachable)
        {
            Application.internetReachability = reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && !mb.destroyed)
                {
                    Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        // One frame, in the engine's order: Start, FixedUpdate, Update, coroutines and Invoke, tweens, LateUpdate, end of frame.
        public static void Step(float dt)
        {
            InStep = true;
            try
            {
                frame++;
                Time.Advance(dt);
                MouseMessages();
                RunStarts();
                // With the clock stopped (timeScale 0) the engine runs no physics step, so no FixedUpdate.
                if (Time.deltaTime > 0f)
                {
                    // This stub sends FixedUpdate exactly once for each frame whose scaled time
                    // moved. Unity runs it zero or more times a frame, at its own fixed timestep.
                    SendToLive("FixedUpdate");
                }
                SendToLive("Update");
                RunCoroutines(false);
                RunInvokes();
                DG.Tweening.TweenEngine.Tick(Time.deltaTime, dt);
                SendToLive("LateUpdate");
                RunCoroutines(true);
                Input.EndFrame();
                while (destroyQueue.Count > 0)
                {
                    Object obj = destroyQueue[0];
                    destroyQueue.RemoveAt(0);
                    DestroyNow(obj);
                }
            }
            finally
            {
                InStep = false;
            }
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void RegisterBehaviour(MonoBehaviour mb) => behaviours.Add(mb);

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        // Awake (first time only) then OnEnable for every behaviour of the object and of its active children.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
                {
                    if (!mb.awoken)
                    {
                        Wake(mb);
                    }
                    else if (mb.enabled && !mb.live)
                    {
                        Enable(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        // OnDisable for every behaviour that was enabled; the object's coroutines stop, as in the engine.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(co => co.Owner == mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Enable(mb);
            }
        }

        private static void Enable(MonoBehaviour mb)
        {
            mb.live = true;
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                pendingStart.Add(mb);
            }
            Send(mb, "OnEnable");
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb.live)
            {
                mb.live = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.live)
            {
                Enable(mb);
            }
            else if (!mb.enabled)
            {
                Disable(mb);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Deactivate(go);
                DestroyTree(go);
                go.transform.SetParentSilently(null, false);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Retire(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Retire(mb);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
        }

        private static void Retire(MonoBehaviour mb)
        {
            Disable(mb);
            if (mb.awoken)
            {
                Send(mb, "OnDestroy");
            }
            StopCoroutines(co => co.Owner == mb);
        }

        // Start runs once, before the first Update, for behaviours that are enabled on an active object;
        // the ones enabled during Start get theirs in the same pass.
        private static void RunStarts()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                List<MonoBehaviour> batch = pendingStart;
                pendingStart = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started)
                    {
                        continue;
                    }
                    if (!mb.live)
                    {
                        pendingStart.Add(mb);
                        continue;
                    }
                    mb.started = true;
                    mb.startQueued = false;
                    progress = true;
                    Send(mb, "Start");
                }
            }
        }

        private static void SendToLive(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.live && !mb.destroyed)
                {
                    Send(mb, message);
                }
            }
        }

        // The engine sends OnMouseUp to the object whose collider was under the pointer when it went down.
        private static void MouseMessages()
        {
            // Only OnMouseUp is ever sent here. Unity also sends OnMouseDown, OnMouseDrag,
            // OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseUpAsButton.
            if (Input.downThisFrame)
            {
                pressed = HitTest();
            }
            if (Input.upThisFrame && pressed != null)
            {
                GameObject target = pressed;
                pressed = null;
                foreach (Component c in target.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.live)
                    {
                        Send(mb, "OnMouseUp");
                    }
                }
            }
        }

        private static GameObject HitTest()
        {
            // This stub hit-tests only enabled CircleCollider2D components. Each counts as a flat
            // disc around the object's position, with radius times the absolute local x scale, and
            // the disc whose centre is nearest the pointer wins. Unity tests colliders of every
            // shape, 3D as well as 2D, at their world size.
            Camera cam = Camera.main;
            Vector3 point = cam != null ? cam.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
            GameObject best = null;
            float bestDistance = float.MaxValue;
            foreach (GameObject go in objects)
            {
                CircleCollider2D col = go.destroyed ? null : go.GetComponent<CircleCollider2D>();
                if (col != null && col.enabled && go.activeInHierarchy)
                {
                    Vector3 d = go.transform.position - point;
                    float distance = (float)Math.Sqrt(d.x * d.x + d.y * d.y);
                    if (distance <= col.radius * Math.Abs(go.transform.localScale.x) && distance < bestDistance)
                    {
                        best = go;
                        bestDistance = distance;
                    }
                }
            }
            return best;
        }

        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = FindMethod(mb, message, args.Length);
            if (method != null)
            {
                Call(mb, method, args);
            }
        }

        // Messages, Invoke and StartCoroutine by name find the script's method by name, private ones and
        // those of its base scripts too; the lookups are kept per type.
        internal static MethodInfo FindMethod(MonoBehaviour mb, string name, int argCount)
        {
            Type type = mb.GetType();
            if (messages.TryGetValue((type, name, argCount), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messages[(type, name, argCount)] = found;
            return found;
        }

        // A script's exception is logged and the frame goes on, as in the engine.
        internal static void Call(MonoBehaviour mb, MethodInfo method, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
            // A message declared as a coroutine (IEnumerator Start) is started as one.
            if (result is System.Collections.IEnumerator routine)
            {
                StartCoroutine(mb, routine, null);
            }
        }
    }
}
