// Stand-in for Unity's engine (not Unity): the frame loop, messages called by name, Invoke,
// coroutines, scene loading, Instantiate's copying, and the small host API (StandIn) that the
// example and the tests use in place of the Unity editor and player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class PendingInvoke { internal MonoBehaviour owner; internal string method; internal float due; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static List<Component> pendingWake = new List<Component>();
        internal static List<Action> buildSettings = new List<Action>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        internal static bool loading;
        internal static int pendingScene = -1, activeScene, frame;

        // The active objects of the loaded scenes: what Find, physics and the frame loop see.
        internal static GameObject[] Live() { return objects.Where(g => g && !g.IsAsset && g.activeInHierarchy).ToArray(); }
        internal static T[] Live<T>() { return Live().SelectMany(g => g.components.OfType<T>()).ToArray(); }

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            return methodCache[(type, name)] = found;
        }

        // Calls a message by name, whatever its visibility; an exception is logged, as Unity does.
        internal static void Call(object target, string name, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null) return;
            // A Start or other message that returns an IEnumerator is only called here, so none of
            // its body runs; Unity runs such a Start as a coroutine.
            try { method.Invoke(target, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + " in " + target.GetType().Name + "." + name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace); }
        }

        /// <summary>
        /// A name that no component has is skipped silently here, where Unity's SendMessage logs an
        /// error by default when nothing receives it.
        /// </summary>
        internal static void SendMessage(GameObject go, string name, params object[] args)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                if (behaviour && go.activeInHierarchy) Call(behaviour, name, args);
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || !component || component.gameObject.IsAsset) return;
            if (loading) { pendingWake.Add(component); return; }
            if (!component.gameObject.activeInHierarchy) return;
            if (!behaviour.awoken) { behaviour.awoken = true; Call(behaviour, "Awake"); }
            if (behaviour && !behaviour.enabledCalled && behaviour.gameObject.activeInHierarchy) { behaviour.enabledCalled = true; Call(behaviour, "OnEnable"); }
        }

        internal static void Activated(GameObject go)
        {
            if (loading || go.IsAsset) return;
            foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfValue && child.gameObject.activeInHierarchy) Activated(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray()) Disable(behaviour);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfValue) Deactivated(child.gameObject);
        }

        // A disabled behaviour's coroutines stop, and it is told once.
        static void Disable(MonoBehaviour behaviour)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)behaviour) c.done = true;
            if (behaviour.enabledCalled) { behaviour.enabledCalled = false; Call(behaviour, "OnDisable"); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                DestroyTree(go);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                    if (behaviour.awoken) Call(behaviour, "OnDestroy");
                    behaviours.Remove(behaviour);
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour behaviour && behaviour.awoken) Call(behaviour, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // Instantiate: new components with their serialized fields copied; references into the
        // copied hierarchy point at the copies, references outside it are kept.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is Component component)
                return Clone(component.gameObject, parent, position, rotation) is GameObject copy
                    ? copy.components[component.gameObject.components.IndexOf(component)] : null;
            if (!(original is GameObject source)) return Serializer.CopyObject(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject clone = CopyTree(source, map, pairs);
            foreach (var (from, to) in pairs) Serializer.CopyFields(from, to, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
            if (clone.activeInHierarchy && !clone.IsAsset)
                foreach (MonoBehaviour b in clone.GetComponentsInSelfAndChildren<MonoBehaviour>().ToArray()) Wake(b);
            return clone;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, activeSelfValue = source.activeSelfValue };
            if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component added = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(added, false);
                map[c] = added;
                pairs.Add((c, added));
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Runs one step of a coroutine: until its next yield.
        internal static void Step(Coroutine c)
        {
            while (!c.done && c.owner)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.GetType().Name + " in coroutine of " + c.owner.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object yielded = top.Current;
                c.resumeFrame = frame + 1;
                c.realtime = false;
                c.waitUntil = 0f;
                if (yielded is IEnumerator nested) { c.stack.Push(nested); continue; }
                // Only WaitForSeconds and WaitForSecondsRealtime wait for time here. Any other
                // yielded value, such as a Coroutine, WaitUntil or WaitForEndOfFrame, resumes on
                // the next frame, where Unity would wait on it.
                if (yielded is WaitForSeconds wait) c.waitUntil = Time.time + wait.seconds;
                else if (yielded is WaitForSecondsRealtime real) { c.realtime = true; c.waitUntil = Time.realtimeSinceStartup + real.seconds; }
                return;
            }
            c.done = true;
        }

        internal static void RunFrame(float dt)
        {
            if (pendingScene >= 0) LoadPendingScene();
            frame++;
            Time.unscaledDeltaTime = dt;
            // deltaTime is not capped here, unlike Unity, which limits it to
            // Time.maximumDeltaTime, a third of a second by default, so one long Frame call moves
            // Time.time by the whole step.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;

            bool started;
            do
            {
                started = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (b && !b.started && b.enabledCalled && b.gameObject.activeInHierarchy) { b.started = true; started = true; Call(b, "Start"); }
            } while (started);

            Physics.Simulate(Time.deltaTime);
            Broadcast("Update");

            foreach (PendingInvoke invoke in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Remove(invoke) || !invoke.owner) continue;
                Call(invoke.owner, invoke.method);
            }
            invokes.RemoveAll(i => !i.owner);

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.resumeFrame <= frame && (c.realtime ? Time.realtimeSinceStartup : Time.time) >= c.waitUntil) Step(c);
            coroutines.RemoveAll(c => c.done || !c.owner);

            foreach (Animator animator in Live<Animator>())
                try { animator.Tick(Time.deltaTime); }
                catch (Exception e) { Debug.LogError(e.GetType().Name + " in animator of " + animator.name + ": " + e.Message + "\n" + e.StackTrace); }

            Broadcast("LateUpdate");

            foreach (var entry in destroyQueue.Where(e => e.due <= Time.time).ToArray())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.obj);
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b && b.started && b.enabledCalled && b.gameObject.activeInHierarchy && FindMethod(b.GetType(), message) != null) Call(b, message);
        }

        static void LoadPendingScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in objects.ToArray())
                if (go && go.transform.parentValue == null && !go.IsAsset && !go.keepOnLoad) DestroyNow(go);
            activeScene = index;
            loading = true;
            try { buildSettings[index](); }
            finally { loading = false; }
            Component[] wake = pendingWake.ToArray();
            pendingWake.Clear();
            foreach (Component c in wake) Wake(c);
        }
    }

    // The host's part, in place of the Unity editor and player: build settings, frames, assets,
    // Resources, the PlayerPrefs file, held keys, and the services' answers.
    public static class StandIn
    {
        // What the ad network answers a finished video with; a test may set Failed or Skipped.
        public static ShowResult AdResult = ShowResult.Finished;

        // The store never takes payment here; only a test's own call may set this.
        public static bool StorePays;

        public static void BuildSettings(params Action[] scenes) { Engine.buildSettings = scenes.ToList(); }

        public static void Frame(float seconds = 1f / 30f) { Engine.RunFrame(seconds); }

        public static void Run(float seconds, float frame = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += frame) Engine.RunFrame(frame);
        }

        // A prefab: a GameObject outside every scene; objects parented under it are part of it.
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.isAssetRoot = true;
            return prefab;
        }

        public static void Resource(string path, Object asset) { Engine.resources[path] = asset; }

        public static void PlayerPrefsFile(string path) { PlayerPrefs.Use(path); }

        public static void HoldKey(KeyCode key, bool held) { if (held) Engine.heldKeys.Add(key); else Engine.heldKeys.Remove(key); }

        // Forgets every object, scene, asset, time and setting, as a new start of the player.
        public static void Reset()
        {
            foreach (GameObject go in Engine.objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.invokes.Clear();
            Engine.coroutines.Clear();
            Engine.destroyQueue.Clear();
            Engine.pendingWake.Clear();
            Engine.buildSettings.Clear();
            Engine.resources.Clear();
            Engine.heldKeys.Clear();
            Engine.pendingScene = -1;
            Engine.activeScene = 0;
            Physics.Reset();
            Time.Reset();
            PlayerPrefs.Use(null);
            UnityEngine.Purchasing.UnityPurchasing.Reset();
            AdResult = ShowResult.Finished;
            StorePays = false;
        }
    }
}
