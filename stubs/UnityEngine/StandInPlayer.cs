// Plain stand-in for the Unity engine (not Unity's code): the stand-in's own player loop for the host program and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The stand-in's own player loop for the host program and tests (not a Unity API).</summary>
    public static class StandInPlayer
    {
        public readonly struct Label
        {
            public readonly string Text;
            public readonly Rect Rect; // screen pixels, top-left origin
            public Label(string text, Rect rect) { Text = text; Rect = rect; }
        }

        internal readonly struct Fill
        {
            public readonly Rect Rect; public readonly Color Color;
            public Fill(Rect rect, Color color) { Rect = rect; Color = color; }
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static MonoBehaviour[] ordered;
        static long serial;
        static readonly HashSet<GameObject> gameObjects = new HashSet<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Event> queued = new List<Event>();
        static readonly List<Label> labels = new List<Label>();
        internal static readonly List<Fill> fills = new List<Fill>();
        static Vector2 lastMouse;
        static bool focus = true, sentFocus = true;

        public static IReadOnlyList<Label> Labels => labels;
        public static bool HasQuit { get; private set; }
        public static int ExitCode { get; private set; }

        public static void Queue(Event e) { queued.Add(e); }
        public static void SetFocus(bool focused) { focus = focused; }
        internal static bool Focused => focus;
        internal static void Quit(int code) { HasQuit = true; ExitCode = code; }

        public static void RunFrame()
        {
            Time.Advance();
            MonoBehaviour[] list = Ordered();
            if (focus != sentFocus)
            {
                sentFocus = focus;
                foreach (MonoBehaviour b in list)
                    if (b.onFocus != null && !b.destroyed && b.gameObject.activeInHierarchy) Invoke(b.onFocus, focus);
            }
            foreach (MonoBehaviour b in list)
                if (!b.started && b.awoken && Runs(b))
                {
                    b.started = true;
                    if (b.startRoutine != null) StartCoroutine(b, b.startRoutine());
                    else Invoke(b.start);
                }
            foreach (MonoBehaviour b in list) if (b.update != null && b.started && Runs(b)) Invoke(b.update);
            ResumeCoroutines(false);
            foreach (MonoBehaviour b in list) if (b.lateUpdate != null && b.started && Runs(b)) Invoke(b.lateUpdate);

            Event[] events = queued.ToArray();
            queued.Clear();
            foreach (Event e in events)
            {
                EventType original = e.type;
                if (original == EventType.MouseDown || original == EventType.MouseUp || original == EventType.MouseDrag) lastMouse = e.mousePosition;
                GuiPass(e);
                if (original == EventType.MouseUp) GUI.ClearPress();
            }
            labels.Clear(); fills.Clear();
            GuiPass(new Event { type = EventType.Repaint, mousePosition = lastMouse });
            Event.current = null;

            ResumeCoroutines(true);
            ScreenCapture.Flush();
            ProcessDestroys();
            Screen.ApplyPending();
            coroutines.RemoveAll(c => c.done);
        }

        static void GuiPass(Event e)
        {
            foreach (MonoBehaviour b in Ordered())
            {
                if (b.onGUI == null || !Runs(b)) continue;
                Event.current = e;
                GUI.ResetState();
                Invoke(b.onGUI);
            }
        }

        internal static void AddLabel(string text, Rect rect) { labels.Add(new Label(text, rect)); }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static MonoBehaviour[] Ordered()
        {
            if (ordered == null) ordered = behaviours.OrderBy(b => b.order).ThenBy(b => b.serial).ToArray();
            return ordered;
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void Unregister(GameObject go) { gameObjects.Remove(go); }
        internal static void Register(MonoBehaviour b) { b.serial = serial++; behaviours.Add(b); ordered = null; }
        internal static void Unregister(MonoBehaviour b) { if (behaviours.Remove(b)) ordered = null; }

        // ---- messages and errors ----
        internal static void Invoke(Action message)
        {
            if (message == null) return;
            try { message(); } catch (Exception e) { ReportException(e); }
        }
        internal static void Invoke(Action<bool> message, bool value)
        {
            try { message(value); } catch (Exception e) { ReportException(e); }
        }
        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Console.Error.WriteLine(e.ToString());
            Application.Report(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { ReportException(e); more = false; }
            if (!more) { c.done = true; return; }
            c.wait = c.routine.Current;
            c.stamp = Time.frameCount;
        }

        /// <summary>endOfFrame false: those waiting on null (or a finished coroutine) since an earlier frame; true: those waiting on WaitForEndOfFrame.</summary>
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if ((c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.wait is Coroutine inner) { if (!inner.done) continue; }
                else if (!endOfFrame && c.stamp >= Time.frameCount) continue;
                Step(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        // ---- destruction ----
        internal static void DeferDestroy(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) o.DestroyNow();
            }
        }

        /// <summary>Tests: destroys every object now and puts the whole stand-in back to its starting state.</summary>
        public static void Reset(bool clearPrefs = false)
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null) go.DestroyNow();
            foreach (GameObject go in gameObjects.ToArray()) go.DestroyNow();
            ProcessDestroys();
            gameObjects.Clear(); behaviours.Clear(); ordered = null; coroutines.Clear(); pendingDestroy.Clear();
            queued.Clear(); labels.Clear(); fills.Clear(); lastMouse = Vector2.zero;
            Collider.all.Clear(); Camera.all.Clear();
            Application.ResetState();
            Screen.ResetState();
            Time.ResetState();
            RenderSettings.ResetState();
            Resources.ResetState();
            GUI.ResetAll();
            ScreenCapture.ResetState();
            Event.current = null;
            focus = sentFocus = true;
            HasQuit = false; ExitCode = 0;
            if (clearPrefs) PlayerPrefs.Clear();
        }
    }
}
