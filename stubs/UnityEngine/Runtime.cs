// Stand-in for the Unity engine: the internal scheduler (object registry, message dispatch, frame loop, coroutines, Invoke, destruction, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<MonoBehaviour, bool> visible = new Dictionary<MonoBehaviour, bool>(ReferenceEqualityComparer.Instance);

        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, int> sceneIndex = new Dictionary<string, int>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static string activeScene = "";
        static string pendingScene;
        static AsyncOperation pendingOperation;

        internal static bool building, inFrame;
        static double fixedAccumulator;
        static int fixedStep;

        class Invocation { public MonoBehaviour target; public string method; public double due; public int frame; }

        // ---- registry -------------------------------------------------------------------------------------------

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.components.Add(c);
            components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider2D col) colliders.Add(col);
            if (c is Rigidbody2D rb) bodies.Add(rb);
            if (c is Animator an) animators.Add(an);
            if (c is Camera cam) cameras.Add(cam);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return ToRectTransform(go);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && FindComponent(go, req.m_Type0) == null) AddComponent(go, req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb && !building && go.inScene && go.activeInHierarchy)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.enabled && !mb.enableCalled && go.activeInHierarchy) { mb.enableCalled = true; Call(mb, "OnEnable"); }
            }
            return c;
        }

        static Component FindComponent(GameObject go, Type type)
        {
            foreach (Component c in go.components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Adding a RectTransform replaces the object's Transform, keeping its place and values.
        static RectTransform ToRectTransform(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform r) return r;
            var rt = new RectTransform
            {
                m_GameObject = go, m_Parent = old.m_Parent,
                m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale,
            };
            if (old.m_Parent is Transform p) p.children[IndexOf(p.children, old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children) child.m_Parent = rt;
            go.components[0] = rt;
            components[IndexOf(components, old)] = rt;
            go.m_Transform = rt;
            old.destroyed = true;
            return rt;
        }

        internal static int IndexOf<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOf(list, item);
            if (i >= 0) list.RemoveAt(i);
        }

        // Live components (or GameObjects) of the type on active objects in the scene, in creation order.
        internal static IEnumerable<Object> FindAll(Type type, bool firstOnly)
        {
            var found = new List<Object>();
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in objects)
                    if (!go.destroyed && go.inScene && go.activeInHierarchy) { found.Add(go); if (firstOnly) break; }
            }
            else
            {
                foreach (Component c in components)
                    if (!c.destroyed && type.IsInstanceOfType(c) && c.m_GameObject.inScene && c.m_GameObject.activeInHierarchy)
                    { found.Add(c); if (firstOnly) break; }
            }
            // Unity returns an array of the requested type, so `as T[]` works on the result.
            var array = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(array);
            return array;
        }

        // ---- messages -------------------------------------------------------------------------------------------

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most-derived declaration of a method with that name (private ones too), taking argc arguments, or
        // (for argc 1) none.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo fallback = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argc) { found = m; break; }
                    if (n == 0) fallback = m;
                }
                found ??= fallback;
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            return m == null ? null : Invoke(mb, m, args);
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        // As Unity logs it: the exception and the stack trace of the game's code (the reflection and scheduler frames are left out).
        internal static void LogException(Exception e)
        {
            var lines = new List<string>();
            foreach (string line in e.ToString().Split('\n'))
                if (!line.Contains(" System.Reflection.") && !line.Contains(" UnityEngine.Runtime.")) lines.Add(line.TrimEnd('\r'));
            Console.WriteLine("Exception: " + string.Join(Environment.NewLine, lines));
        }

        // Calls the method on every MonoBehaviour of an active object; returns whether one had it.
        internal static bool Send(GameObject go, string name, object[] args)
        {
            if (!go || !go.activeInHierarchy) return true;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
                if (m == null) continue;
                received = true;
                Invoke(mb, m, args);
            }
            return received;
        }

        internal static void SendMessage(GameObject go, string name, object[] args)
        {
            if (!Send(go, name, args)) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                MethodInfo m = FindMethod(mb.GetType(), name, 0);
                if (m != null && mb.started && !mb.destroyed && mb.enabled && mb.m_GameObject.activeInHierarchy) Invoke(mb, m, null);
            }
        }

        // ---- activation -----------------------------------------------------------------------------------------

        // Awake (once) and OnEnable for the behaviours of an object that became active, then its active children.
        internal static void Activate(GameObject go)
        {
            if (building || !go.inScene || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!go.activeInHierarchy) return;
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.enabled && !mb.enableCalled && go.activeInHierarchy && !mb.destroyed) { mb.enableCalled = true; Call(mb, "OnEnable"); }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        // OnDisable for the behaviours of an object that became inactive (their coroutines stop), then its children.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopCoroutines(mb, null);
                if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (go == null || !mb.awoken || building || !go.inScene || !go.activeInHierarchy) return;
            if (mb.enabled && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
            else if (!mb.enabled && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
        }

        static void StartPass()
        {
            for (int guard = 0; guard < 20; guard++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || !mb.awoken || mb.destroyed || !mb.enabled || !mb.m_GameObject.activeInHierarchy) continue;
                    mb.started = true;
                    any = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
                }
                if (!any) break;
            }
        }

        // ---- coroutines -----------------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
            if (!mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); co.done = true; return; }
            if (co.done) return;
            if (!more) { Finish(co); return; }
            object y = co.routine.Current;
            co.waitingFor = y;
            co.waitFrame = Time.frameCount;
            if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
            else if (y is WaitForFixedUpdate) co.waitFixedStep = fixedStep;
            else if (y is CustomYieldInstruction) { }
            else if (y is IEnumerator nested) y = co.waitingFor = StartCoroutine(co.owner, nested);
            if (y is Coroutine inner)
            {
                if (inner.done) co.waitingFor = null;
                else inner.waiters.Add(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine w in co.waiters)
                if (!w.done && ReferenceEquals(w.waitingFor, co)) Step(w);
        }

        internal static void StopCoroutines(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, mb) && (routine == null || ReferenceEquals(co.routine, routine))) co.done = true;
        }

        static bool Ready(Coroutine co)
        {
            if (co.waitFrame >= Time.frameCount) return false;
            switch (co.waitingFor)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case CustomYieldInstruction custom:
                    try { return !custom.keepWaiting; }
                    catch (Exception e) { LogException(e); co.done = true; return false; }
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: case WaitForFixedUpdate _: case Coroutine _: return false;
                default: return true;
            }
        }

        static void ResumeWhere(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && ready(co)) Step(co);
        }

        // ---- Invoke ---------------------------------------------------------------------------------------------

        internal static void Invoke(MonoBehaviour mb, string method, float time) =>
            invokes.Add(new Invocation { target = mb, method = method, due = Time.s_Time + time, frame = Time.frameCount });

        static void InvokePhase()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.target.destroyed) { RemoveRef(invokes, inv); continue; }
                if (Time.s_Time < inv.due || inv.frame >= Time.frameCount) continue;
                RemoveRef(invokes, inv);
                MethodInfo m = FindMethod(inv.target.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                else Invoke(inv.target, m, null);
            }
        }

        // ---- destruction ----------------------------------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0f) timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.inScene && go.activeInHierarchy) Deactivate(go);
                    SendDestroy(go);
                    if (go.transform.m_Parent is Transform p) RemoveRef(p.children, go.transform);
                    MarkDestroyed(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, null);
                        if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                        if (mb.awoken) Call(mb, "OnDestroy");
                    }
                    RemoveRef(c.m_GameObject.components, c);
                    c.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            for (int i = go.transform.children.Count - 1; i >= 0; i--)
                if (i < go.transform.children.Count) SendDestroy(go.transform.children[i].gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void DestroyPhase()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
                if (Time.s_Time >= timedDestroys[i].Value) { pendingDestroy.Add(timedDestroys[i].Key); timedDestroys.RemoveAt(i); }
            for (int guard = 0; guard < 10 && pendingDestroy.Count > 0; guard++)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(c => c.destroyed);
            animators.RemoveAll(c => c.destroyed);
            cameras.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            timedDestroys.RemoveAll(p => p.Key.destroyed);
        }

        // ---- scenes ---------------------------------------------------------------------------------------------

        // Inside a frame (or a load) the load waits for the end of it; called by the host between frames it happens at once.
        internal static void LoadScene(string name)
        {
            pendingScene = name;
            // Called between frames, the scene is built at once here, unlike Unity, where
            // LoadScene never loads immediately and the new scene appears only in the next frame.
            // Inside a frame or a load, the name is kept and ScenePhase picks it up at the end of
            // that frame.
            if (!inFrame && !loading) ScenePhase();
        }
        static bool loading;

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            pendingOperation = new AsyncOperation();
            pendingScene = null;
            asyncScene = name;
            return pendingOperation;
        }
        static string asyncScene;

        static void ScenePhase()
        {
            for (int guard = 0; guard < 5; guard++)
            {
                string name = pendingScene;
                if (name == null && pendingOperation != null)
                {
                    if (!pendingOperation.allowSceneActivation) { pendingOperation.m_Progress = 0.9f; return; }
                    name = asyncScene;
                    pendingOperation.m_Progress = 1f;
                    pendingOperation.m_IsDone = true;
                    pendingOperation = null;
                }
                if (name == null) return;
                pendingScene = null;
                LoadSceneNow(name);
            }
        }

        static void LoadSceneNow(string name)
        {
            Action build = scenes.TryGetValue(name, out Action b) ? b : SceneResolver(name);
            if (build == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            loading = true;
            try
            {
                UnloadScene();
                activeScene = name;
                if (!sceneIndex.TryGetValue(name, out int index)) sceneIndex[name] = index = sceneIndex.Count;
                building = true;
                try { build(); }
                catch (Exception e) { LogException(e); }
                finally { building = false; }
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.m_Parent is null && go.activeSelf && go.inScene) Activate(go);
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.awoken && !mb.destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnLevelWasLoaded", index);
            }
            finally { loading = false; }
        }

        // Destroys the scene's root objects but DontDestroyOnLoad ones and prefabs, and what their OnDestroy created.
        static void UnloadScene()
        {
            for (int guard = 0; guard < 5; guard++)
            {
                bool any = false;
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.m_Parent is null && !go.isPrefab && !go.dontDestroyOnLoad) { DestroyNow(go); any = true; }
                if (!any) break;
            }
            Compact();
        }

        static Action SceneResolver(string name) => Host.SceneResolver?.Invoke(name);

        // ---- frame loop -----------------------------------------------------------------------------------------

        internal static void Frame()
        {
            if (inFrame) return;
            inFrame = true;
            try
            {
                Time.frameCount++;
                float dt = Host.FrameTime;
                Time.s_UnscaledDeltaTime = dt;
                Time.s_UnscaledTime += dt;
                // Delta time is not capped here, unlike Unity, which limits deltaTime to
                // Time.maximumDeltaTime. A long Host.FrameTime is instead absorbed by the fixed
                // loop below, which runs at most 50 steps and then drops whatever backlog is left.
                Time.s_DeltaTime = dt * Time.s_TimeScale;
                Time.s_Time += Time.s_DeltaTime;
                Input.NextFrame();

                StartPass();
                fixedAccumulator += Time.s_DeltaTime;
                for (int steps = 0; fixedAccumulator >= Time.s_FixedDeltaTime - 1e-7 && steps < 50; steps++)
                {
                    fixedAccumulator -= Time.s_FixedDeltaTime;
                    FixedStep();
                }
                if (fixedAccumulator > Time.s_FixedDeltaTime) fixedAccumulator = 0;
                StartPass();
                Broadcast("Update");
                ResumeWhere(Ready);
                InvokePhase();
                foreach (Animator a in animators.ToArray()) a.Advance(Time.s_DeltaTime);
                ParticleSystem.Simulate(Time.s_DeltaTime);
                Broadcast("LateUpdate");
                VisibilityPhase();
                ResumeWhere(co => co.waitingFor is WaitForEndOfFrame);
                // Pending destructions run after the end-of-frame coroutines here, unlike Unity,
                // which carries out Destroy before rendering and so before WaitForEndOfFrame
                // resumes. A coroutine resuming at end of frame therefore still sees objects
                // destroyed earlier in the same frame as live.
                DestroyPhase();
                ScenePhase();
                Compact();
            }
            finally { inFrame = false; }
        }

        static void FixedStep()
        {
            fixedStep++;
            Time.inFixedStep = true;
            try
            {
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.s_FixedDeltaTime);
                ResumeWhere(co => co.waitingFor is WaitForFixedUpdate && co.waitFixedStep < fixedStep);
            }
            finally { Time.inFixedStep = false; }
        }

        // OnBecameVisible/OnBecameInvisible for behaviours beside a Renderer, from the main camera's view.
        static void VisibilityPhase()
        {
            Camera cam = Camera.main;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                Type t = mb.GetType();
                if (FindMethod(t, "OnBecameVisible", 0) == null && FindMethod(t, "OnBecameInvisible", 0) == null) continue;
                if (!mb.started || mb.destroyed || !mb.m_GameObject.activeInHierarchy || mb.GetComponent<Renderer>() == null) continue;
                // Visibility is a point test of the transform position against the main camera
                // only, unlike Unity, which tests the renderer's bounds against every camera. An
                // object whose centre is off screen but whose renderer overlaps the view counts as
                // invisible here.
                bool now = cam != null && cam.Sees(mb.transform.position);
                visible.TryGetValue(mb, out bool was);
                if (now == was) continue;
                visible[mb] = now;
                Call(mb, now ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }

        // ---- quit and reset -------------------------------------------------------------------------------------

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && !mb.destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnApplicationQuit");
            Host.QuitRequested = true;
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            foreach (Object o in resources.Values) o.destroyed = true;
            objects.Clear(); components.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); animators.Clear(); cameras.Clear();
            coroutines.Clear(); invokes.Clear(); timedDestroys.Clear(); pendingDestroy.Clear(); visible.Clear();
            scenes.Clear(); sceneIndex.Clear(); resources.Clear();
            Host.SceneResolver = null;
            Host.FrameTime = 1f / 60f;
            Host.QuitRequested = false;
            activeScene = "";
            pendingScene = asyncScene = null;
            pendingOperation = null;
            building = inFrame = false;
            fixedAccumulator = 0;
            fixedStep = 0;
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            PlayerPrefs.Reset();
        }
    }
}
