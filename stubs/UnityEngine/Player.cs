// Stand-in for the Unity player (the host's side, not Unity API): scenes registered by name, the frame
// loop with its messages, coroutines and scene loads, mouse, touch and key input, the log, and a text
// description of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Player
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public Coroutine Handle;
            public int Phase;
            public Func<bool> Ready;
        }

        private const int Fixed = 0, Frame = 1, EndOfFrame = 2;

        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly List<Component> Unawakened = new List<Component>();
        private static readonly List<GameObject> Doomed = new List<GameObject>();
        private static bool _building;
        internal static string LevelToLoad;
        internal static int Frames, FixedSteps;

        public static readonly List<string> Log = new List<string>();
        public static bool Echo;
        public static bool Quit { get; internal set; }

        internal static IEnumerable<GameObject> Scene
        {
            get { return Objects.Where(o => !o.destroyed); }
        }

        /// <summary>The components of that type on the objects in the scene.</summary>
        internal static List<T> Components<T>()
        {
            return Scene.SelectMany(o => o.components).OfType<T>().ToList();
        }

        public static void Register(string scene, Action build)
        {
            Scenes[scene] = build;
        }

        /// <summary>Starts the player afresh on the named scene and runs its first frame.</summary>
        public static void Start(string scene)
        {
            foreach (var o in Objects) o.destroyed = true;
            Objects.Clear();
            Routines.Clear();
            Log.Clear();
            Quit = false;
            Time.timeScale = 1;
            Time.now = Time.fixedNow = Time.real = 0;
            Load(scene);
            Step();
        }

        /// <summary>Takes an object built in code out of the scene: a prefab to instantiate from.</summary>
        public static GameObject Prefab(GameObject template)
        {
            foreach (var o in template.Tree())
            {
                o.inScene = false;
                Objects.Remove(o);
            }
            return template;
        }

        public static void Step()
        {
            if (Quit) return;
            Frames++;
            Time.real += Time.FrameTime;
            Time.now += Time.FrameTime * Time.timeScale;
            // Every fixed step owed is run with no cap, while Unity limits the catch-up through
            // Time.maximumDeltaTime.
            while (Time.fixedNow + Time.FixedTime <= Time.now)
            {
                Time.fixedNow += Time.FixedTime;
                Time.inFixed = true;
                SendAll("FixedUpdate");
                Physics.Step(Time.FixedTime);
                FixedSteps++;
                Resume(Fixed);
                Time.inFixed = false;
            }
            foreach (var c in Behaviours().Where(c => !c.started))
            {
                c.started = true;
                Send(c, "Start");
            }
            // LateUpdate is never sent here, though Unity calls it after Update and the frame's
            // coroutines.
            SendAll("Update");
            Resume(Frame);
            GUI.Calls.Clear();
            // OnGUI runs once a frame here, while Unity calls it for each GUI event, at least for
            // layout and repaint.
            SendAll("OnGUI");
            Resume(EndOfFrame);
            // Destroyed objects are only flagged and dropped; unlike Unity, no OnDisable or
            // OnDestroy message reaches them.
            foreach (var o in Doomed.SelectMany(d => d.Tree()).ToList()) o.destroyed = true;
            Doomed.Clear();
            Objects.RemoveAll(o => o.destroyed);
            if (LevelToLoad != null)
            {
                var scene = LevelToLoad;
                LevelToLoad = null;
                foreach (var o in Objects.Where(o => !o.kept)) o.destroyed = true;
                Objects.RemoveAll(o => o.destroyed);
                GUI.Calls.Clear();
                Load(scene);
            }
        }

        public static void Wait(float seconds)
        {
            for (var i = 0; i < Math.Round(seconds / Time.FrameTime); i++) Step();
        }

        /// <summary>A mouse press at X, Y (pixels from the top left), released in the next frame; one more frame shows the result.</summary>
        public static void Click(float x, float y)
        {
            Input.mousePosition = new Vector3(x, Screen.height - y);
            Input.Held = true;
            Step();
            Input.Held = false;
            Input.Released = true;
            Step();
            Input.Released = false;
            Step();
        }

        /// <summary>One finger through the points (pixels from the top left), a frame each, then lifted.</summary>
        public static void Swipe(params Vector2[] points)
        {
            var last = new Vector2();
            for (var i = 0; i < points.Length; i++)
            {
                var point = new Vector2(points[i].x, Screen.height - points[i].y);
                Input.Touches = new[] { new Touch { position = point, deltaPosition = i == 0 ? new Vector2() : point - last, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved } };
                Step();
                last = point;
            }
            Input.Touches = new[] { new Touch { position = last, phase = TouchPhase.Ended } };
            Step();
            Input.Touches = new Touch[0];
        }

        public static void Key(KeyCode key)
        {
            Input.Key = key;
            Step();
            Input.Key = KeyCode.None;
            Step();
        }

        /// <summary>The last frame's GUI calls, the enabled GUITextures and each object in flight, in pixels from the top left.</summary>
        public static string Describe()
        {
            var text = new StringBuilder();
            var calls = GUI.Calls;
            for (var i = 0; i < calls.Count; i++)
            {
                var repeated = i + 1 < calls.Count && calls[i + 1].Kind == "label" && calls[i].Kind == "label" && calls[i + 1].Text == calls[i].Text;
                if (!repeated) text.AppendLine(string.Format("{0} \"{1}\" at {2}", calls[i].Kind, calls[i].Text, Show(calls[i].Rect)));
            }
            foreach (var gui in Components<GUITexture>().Where(g => g.enabled))
            {
                var r = gui.ScreenRect;
                text.AppendLine(string.Format("guitexture \"{0}\" at {1}", gui.gameObject.name, Show(new Rect(r.x, Screen.height - r.y - r.height, r.width, r.height))));
            }
            var camera = Camera.Main;
            foreach (var body in Components<Rigidbody>().Where(b => !b.isKinematic && camera != null))
            {
                var p = camera.WorldToScreenPoint(body.transform.position);
                text.AppendLine(string.Format("{0} at {1:0},{2:0}", body.tag, p.x, Screen.height - p.y));
            }
            return text.ToString();
        }

        private static string Show(Rect r)
        {
            return string.Format("{0:0},{1:0} {2:0}x{3:0}", r.x, r.y, r.width, r.height);
        }

        internal static void Write(string line)
        {
            Log.Add(line);
            if (Echo) Console.WriteLine("log: " + line);
        }

        internal static void Enter(GameObject o)
        {
            o.inScene = true;
            Objects.Add(o);
        }

        internal static void Added(Component component)
        {
            if (_building) Unawakened.Add(component);
            else if (component.gameObject.inScene) Awake(new List<Component> { component });
        }

        /// <summary>
        /// Only Awake is sent; Unity also sends OnEnable right after it.
        /// </summary>
        internal static void Awake(List<Component> components)
        {
            foreach (var c in components) Send(c, "Awake");
        }

        internal static void Destroy(GameObject o)
        {
            Doomed.Add(o);
        }

        internal static void SendAll(string message, object argument = null)
        {
            foreach (var c in Behaviours()) Send(c, message, argument);
        }

        /// <summary>
        /// No enabled check is made, so disabled behaviours still get Start, Update, FixedUpdate
        /// and OnGUI, which Unity withholds from them.
        /// </summary>
        internal static void Send(Component component, string message, object argument = null)
        {
            if (component.gameObject.destroyed || !component.gameObject.inScene) return;
            var method = component.GetType().GetMethod(message, AnyInstance);
            if (method != null) method.Invoke(component, argument == null ? null : new[] { argument });
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Components<MonoBehaviour>();
        }

        private static void Load(string scene)
        {
            _building = true;
            Scenes[scene]();
            _building = false;
            var fresh = Unawakened.ToList();
            Unawakened.Clear();
            Awake(fresh);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body, Handle = new Coroutine() };
            Advance(routine);
            return routine.Handle;
        }

        private static void Advance(Routine routine)
        {
            Routines.Remove(routine);
            if (!routine.Body.MoveNext())
            {
                routine.Handle.done = true;
                return;
            }
            var frame = Frames;
            var step = FixedSteps;
            var yielded = routine.Body.Current;
            routine.Phase = Frame;
            if (yielded is WaitForSeconds)
            {
                var until = Time.now + ((WaitForSeconds)yielded).seconds;
                routine.Ready = () => Time.now >= until;
            }
            else if (yielded is WaitForFixedUpdate)
            {
                routine.Phase = Fixed;
                routine.Ready = () => FixedSteps > step;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                routine.Phase = EndOfFrame;
                routine.Ready = () => true;
            }
            else if (yielded is Coroutine) routine.Ready = () => ((Coroutine)yielded).done;
            else if (yielded is WWW) routine.Ready = () => ((WWW)yielded).Finished;
            else routine.Ready = () => Frames > frame;
            Routines.Add(routine);
        }

        private static void Resume(int phase)
        {
            Routines.RemoveAll(r => r.Owner.gameObject.destroyed);
            foreach (var routine in Routines.Where(r => r.Phase == phase).ToList())
            {
                if (!routine.Owner.gameObject.destroyed && routine.Ready()) Advance(routine);
            }
        }
    }
}
