// Stand-in for Unity's player loop: not Unity. Each frame: Start for components not yet started, FixedUpdate (one 0.02 s
// step), Update, then coroutines. Tests step frames without waiting (a yielded WWW is awaited); the console runs them in
// real time. An exception in a script is printed with its stack and the loop goes on, as Unity logs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
    // The settings of a run, from environment variables (named in the README); tests may set them directly.
    public static class Settings
    {
        static string Env(string name, string def) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : def;
        public static string ServerUrl = Env("READER_SERVER_URL", "http://127.0.0.1:8765");
        public static string DataPath = Env("READER_DATA_PATH", Path.Combine(Path.GetTempPath(), "reader-app"));
        public static string DeviceId = Env("READER_DEVICE_ID", "standin-device-1");
        public static int ScreenWidth = int.Parse(Env("READER_SCREEN_WIDTH", "720"));
        public static int ScreenHeight = int.Parse(Env("READER_SCREEN_HEIGHT", "1280"));
    }

    public static class Player
    {
        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitFor;
            public int born;
            public Coroutine handle = new Coroutine();
        }

        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static int frame;
        public static bool quit;
        public static bool realTime;
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static IEnumerable<GameObject> Objects => scene.ToArray();

        // Marks a built object as a prefab asset: it is not in the scene until instantiated.
        public static void Asset(GameObject go) => go.asset = true;

        // Forgets every object, coroutine and input of the run (the settings and files stay).
        public static void Reset()
        {
            foreach (var go in scene.ToArray()) go.Destroyed();
            scene.Clear();
            routines.Clear();
            exceptions.Clear();
            Input.touches = new Touch[0];
            Input.down.Clear();
            Input.up.Clear();
            quit = false;
        }

        static IEnumerable<MonoBehaviour> Live() =>
            scene.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();

        internal static void Call(MonoBehaviour mb, string name)
        {
            var key = (mb.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = mb.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Report(Exception e)
        {
            exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        // Unity starts newly active components before the frame's input is handled, so the console calls this too.
        internal static void StartPending()
        {
            foreach (var mb in Live())
                if (!mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
        }

        static void Each(string name)
        {
            StartPending();
            foreach (var mb in Live())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, name);
        }

        public static void Frame()
        {
            frame++;
            Each("FixedUpdate");
            Each("Update");
            foreach (var r in routines.ToArray())
            {
                if (r.owner.destroyed) { routines.Remove(r); continue; }
                if (r.born == frame) continue;
                if (r.waitFor is WWW w && !w.isDone) { if (realTime) continue; w.Wait(); }
                if (r.waitFor is Coroutine c && !c.done) continue;
                Advance(r);
            }
            Input.down.Clear();
            Input.up.Clear();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !quit; i++) Frame();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            var r = new Routine { owner = owner, born = frame };
            r.stack.Push(e);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); r.stack.Clear(); break; }
                if (!moved) { r.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.waitFor = top.Current;
                return;
            }
            r.handle.done = true;
            routines.Remove(r);
        }

        // Runs frames in real time (0.02 s each) until Application.Quit, taking console commands between frames.
        public static void Run(TextReader commands)
        {
            realTime = true;
            var console = new TouchConsole();
            var lines = new System.Collections.Concurrent.ConcurrentQueue<string>();
            new Thread(() => { string l; while ((l = commands.ReadLine()) != null) lines.Enqueue(l); lines.Enqueue("quit"); }) { IsBackground = true }.Start();
            while (!quit)
            {
                var started = DateTime.UtcNow;
                if (frame > 0 && console.Idle && lines.TryDequeue(out var line))
                {
                    try { console.Execute(line); }
                    catch (Exception e) { Console.WriteLine("? " + e.Message); }
                }
                console.Tick();
                Frame();
                var left = TimeSpan.FromSeconds(0.02) - (DateTime.UtcNow - started);
                if (left > TimeSpan.Zero) Thread.Sleep(left);
            }
        }
    }
}
