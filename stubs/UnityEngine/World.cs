// Stand-in for the engine's player loop: the one static world of objects, the life cycle calls,
// coroutines and their waits, timed calls (Invoke, animation events) and the end-of-frame destroys.
// Host is the host program's handle on it (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static void Frame()
        {
            World.Frame();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds * 60f);
            for (int i = 0; i < frames; i++) World.Frame();
        }

        // A press of the mouse at this screen position (pixels) during the next frame.
        public static void Press(Vector2 screenPosition)
        {
            Input._pending = screenPosition;
        }

        public static void Reset()
        {
            World.Reset();
        }
    }

    internal static class World
    {
        internal static readonly List<Transform> RootTransforms = new List<Transform>();
        static List<Coroutine> _coroutines = new List<Coroutine>();
        static List<Timer> _timers = new List<Timer>();
        static List<Object> _destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int _frame;
        internal static bool _inFrame, _endOfFrame;

        class Timer
        {
            public Object owner;
            public double due;
            public Action action;
        }

        // Unloads the scene: every object is destroyed (OnDisable, OnDestroy), time and input restart.
        internal static void Reset()
        {
            foreach (Transform root in RootTransforms.ToArray()) DestroyNow(root.gameObject);
            RootTransforms.Clear();
            _coroutines = new List<Coroutine>();
            _timers = new List<Timer>();
            _destroyQueue = new List<Object>();
            _frame = 0;
            Time.Reset();
            Input._pending = null;
            Input._pressed = false;
            // Unlike a scene load in Unity, this also clears PlayerPrefs and overwrites their
            // saved file.
            PlayerPrefs.DeleteAll();
        }

        internal static void AddRoot(GameObject go)
        {
            if (go.transform._parent == null && !RootTransforms.Contains(go.transform)) RootTransforms.Add(go.transform);
        }

        internal static List<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform root in RootTransforms.ToArray()) Gather(root, all);
            return all;
        }

        static void Gather(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform child in t._children) Gather(child, all);
        }

        // Brings every MonoBehaviour below go in line with its active state: Awake once, then
        // OnEnable / OnDisable as it changes; deactivation stops the object's coroutines.
        internal static void Refresh(GameObject go)
        {
            if (go._destroyed) return;
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                if (go.activeInHierarchy)
                {
                    if (!mb._awoken)
                    {
                        mb._awoken = true;
                        Call(mb, "Awake");
                    }
                    if (go.activeInHierarchy && mb.enabled && !mb._onEnabled)
                    {
                        mb._onEnabled = true;
                        Call(mb, "OnEnable");
                    }
                }
                else
                {
                    if (mb._onEnabled)
                    {
                        mb._onEnabled = false;
                        Call(mb, "OnDisable");
                    }
                    if (mb._awoken) StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform._children.ToArray()) Refresh(child.gameObject);
        }

        static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[(type, name)] = found;
            return found;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            CallMessage(mb, name, null);
        }

        internal static void CallMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo method = Find(mb.GetType(), name);
            if (method == null) return;
            object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
            try
            {
                object result = method.Invoke(mb, args);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                // The script's exception leaves the frame here and stops the calls still to come.
                // Unity logs it and goes on with the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        // A call after delay seconds of game time, dropped if its owner is destroyed by then.
        internal static void Schedule(Object owner, float delay, Action action)
        {
            _timers.Add(new Timer { owner = owner, due = Time._time + delay, action = action });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { _owner = owner };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (co._owner == (object)owner) co._stopped = true;
            }
        }

        // Runs the coroutine up to its next wait, and notes what it waits for.
        static void Step(Coroutine co)
        {
            co._waitFrame = -1;
            co._waitTime = co._waitRealtime = -1;
            co._waitEndOfFrame = -1;
            co._waitFor = null;
            while (!co._stopped && co._stack.Count > 0)
            {
                IEnumerator top = co._stack.Peek();
                if (!top.MoveNext())
                {
                    co._stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds w)
                {
                    co._waitTime = Time._time + w._seconds;
                }
                else if (current is WaitForSecondsRealtime r)
                {
                    co._waitRealtime = Time._realtime + r._seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    co._waitEndOfFrame = _inFrame && !_endOfFrame ? _frame : _frame + 1;
                }
                else if (current is IEnumerator nested)
                {
                    co._stack.Push(nested);
                    continue;
                }
                else if (current is Coroutine other)
                {
                    co._waitFor = other;
                }
                else
                {
                    co._waitFrame = _frame + 1;
                }
                return;
            }
            co._done = true;
        }

        static bool Due(Coroutine co)
        {
            if (co._waitFor != null) return co._waitFor._done || co._waitFor._stopped;
            if (co._waitTime >= 0) return Time._time >= co._waitTime - 1e-6;
            if (co._waitRealtime >= 0) return Time._realtime >= co._waitRealtime - 1e-6;
            return co._waitFrame >= 0 && _frame >= co._waitFrame;
        }

        static bool Alive(Coroutine co)
        {
            return !co._stopped && !co._done && !co._owner._destroyed;
        }

        internal static void Frame()
        {
            _frame++;
            _inFrame = true;
            _endOfFrame = false;
            Time.Advance();
            Input._pressed = Input._pending.HasValue;
            if (Input._pending.HasValue) Input.mousePosition = Input._pending.Value;
            Input._pending = null;

            List<MonoBehaviour> running = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._components)
                {
                    if (c is MonoBehaviour mb && mb.enabled && !mb._destroyed) running.Add(mb);
                }
            }
            foreach (MonoBehaviour mb in running)
            {
                if (!mb._started && Running(mb))
                {
                    mb._started = true;
                    Call(mb, "Start");
                }
            }
            // This loop calls only Start and Update. Unity's FixedUpdate and LateUpdate never run
            // here.
            foreach (MonoBehaviour mb in running)
            {
                if (mb._started && Running(mb)) Call(mb, "Update");
            }

            foreach (Timer timer in _timers.ToArray())
            {
                if (Time._time < timer.due - 1e-6 || !_timers.Contains(timer)) continue;
                _timers.Remove(timer);
                if (!timer.owner._destroyed) timer.action();
            }

            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (Alive(co) && co._waitEndOfFrame < 0 && Due(co)) Step(co);
            }

            _endOfFrame = true;
            bool again = true;
            while (again)
            {
                again = false;
                foreach (Coroutine co in _coroutines.ToArray())
                {
                    if (Alive(co) && co._waitEndOfFrame >= 0 && co._waitEndOfFrame <= _frame)
                    {
                        Step(co);
                        again = true;
                    }
                }
            }
            _coroutines.RemoveAll(co => !Alive(co));

            foreach (Object obj in _destroyQueue.ToArray()) DestroyNow(obj);
            _destroyQueue.Clear();
            Input._pressed = false;
            _inFrame = false;
        }

        static bool Running(MonoBehaviour mb)
        {
            return !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go._components.ToArray()) DestroyNow(c);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                else RootTransforms.Remove(go.transform);
                go._destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb._onEnabled)
                    {
                        mb._onEnabled = false;
                        Call(mb, "OnDisable");
                    }
                    StopCoroutines(mb);
                    if (mb._awoken) Call(mb, "OnDestroy");
                }
                if (!(c is Transform)) c.gameObject._components.Remove(c);
                c._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _stopped, _done;
        internal int _waitFrame, _waitEndOfFrame;
        internal double _waitTime, _waitRealtime;
        internal Coroutine _waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public static class Time
    {
        internal static double _time, _realtime;
        static float _timeScale = 1f;

        /// <summary>
        /// Every frame counts as exactly 1/60 s times timeScale, however long it really took. Unity
        /// measures the real frame time.
        /// </summary>
        public static float deltaTime
        {
            get { return _timeScale / 60f; }
        }

        public static float unscaledDeltaTime
        {
            get { return 1f / 60f; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        internal static void Advance()
        {
            _time += deltaTime;
            _realtime += 1.0 / 60.0;
        }

        internal static void Reset()
        {
            _time = _realtime = 0;
            _timeScale = 1f;
        }
    }

    public static class Input
    {
        internal static Vector2? _pending;
        internal static bool _pressed;

        /// <summary>
        /// This changes only through a press passed to Host.Press, while Unity tracks the pointer
        /// every frame.
        /// </summary>
        public static Vector3 mousePosition;

        /// <summary>
        /// Only the left button (0) ever reports a press, and only during the frame after
        /// Host.Press. Unity reports each button.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _pressed;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 portrait size, where Unity reports the real display
        /// or window size.
        /// </summary>
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }
}
