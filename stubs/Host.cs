// Stand-in for the Unity player loop: the Host class of shared/STANDIN.md drives frames, coroutines,
// tweens, rendering callbacks and delayed destroys. Plain; no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();

        static double clock, unscaledClock;

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.destroyed).ToList();

        public static GameObject Prefab(string name) => new GameObject(name, true);

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroys.Add((obj, Time.time + t));

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // Unlike Unity, the scaled step is not capped by Time.maximumDeltaTime, so Frame(1f)
            // advances Time.time by a whole second.
            Time.deltaTime = deltaTime * Time.timeScale;
            clock += Time.deltaTime;
            unscaledClock += deltaTime;
            Time.time = (float)clock;
            Time.unscaledTime = (float)unscaledClock;

            var behaviours = SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed))
            {
                b.started = true;
                if (Lifecycle.Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            foreach (var b in behaviours.Where(b => b.started && b.isActiveAndEnabled && !b.destroyed))
                Lifecycle.Send(b, "Update");

            foreach (var c in coroutines.ToList()) c.Resume();
            coroutines.RemoveAll(c => c.done);

            DG.Tweening.DOTween.Tick(Time.deltaTime, deltaTime);

            foreach (var cam in SceneObjects().Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.isActiveAndEnabled))
                foreach (var c in cam.gameObject.components.OfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToList())
                    Lifecycle.Send(c, "OnRenderImage", new RenderTexture(), new RenderTexture());

            var due = pendingDestroys.Where(p => p.at <= Time.time).ToList();
            foreach (var p in due) { pendingDestroys.Remove(p); Lifecycle.DestroyNow(p.obj); }
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            // Game time; with the clock stopped (timeScale 0), unscaled time.
            double end = unscaledClock + seconds - 1e-4, endScaled = clock + seconds - 1e-4;
            do Frame(deltaTime); while (Time.timeScale > 0 ? clock < endScaled : unscaledClock < end);
        }

        public static void Reset()
        {
            foreach (var o in objects) { o.destroyed = true; foreach (var c in o.components) c.destroyed = true; }
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            DG.Tweening.DOTween.KillAll();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0;
            clock = unscaledClock = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            InputSystem.InputControl.ReleaseAll();
            InputSystem.Keyboard.current = InputSystem.Keyboard.connected;
            Graphics.lastMaterial = null;
            Graphics.used = false;
        }
    }

    public class YieldInstruction
    {
        internal virtual bool KeepWaiting => false;
        internal virtual bool CheckedAtOnce => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float until;
        /// <summary>
        /// The wait is counted from construction, whereas Unity counts it from the yield, so an
        /// instance made early or yielded again gives little or no wait here.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
        internal override bool KeepWaiting => Time.time < until - 1e-5f;
    }

    public sealed class WaitUntil : YieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        internal override bool KeepWaiting => !predicate();
        internal override bool CheckedAtOnce => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal override bool KeepWaiting => !done;
        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        internal void Resume()
        {
            if (done) return;
            if (owner.destroyed) { Stop(); return; }
            if (Time.frameCount <= yieldFrame || waitingOn is YieldInstruction y && y.KeepWaiting) return;
            Step();
        }

        internal void Step()
        {
            while (!done)
            {
                waitingOn = null;
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var current = stack.Peek().Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                if (current is YieldInstruction y) { if (y.CheckedAtOnce && !y.KeepWaiting) continue; waitingOn = y; }
                yieldFrame = Time.frameCount;
                return;
            }
        }
    }
}
