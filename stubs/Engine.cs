// Stand-in for the Unity engine's player loop and physics: the stand-in's own frame loop, not a
// Unity API. One frame: Start, FixedUpdate, physics, Update, coroutines, then time moves on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float FrameTime = 0.02f;
        private const float Gravity = 9.81f;
        private const float Epsilon = 1e-4f;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wakeAt;
            public int lastFrame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool quit;
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly HashSet<MonoBehaviour> Started = new HashSet<MonoBehaviour>();
        private static HashSet<(BoxCollider, BoxCollider)> _touching = new HashSet<(BoxCollider, BoxCollider)>();
        private static int _frame;

        /// <summary>Empties the scene and sets the clock back to 0, for a new game.</summary>
        public static void Reset()
        {
            objects.Clear();
            Routines.Clear();
            Started.Clear();
            _touching.Clear();
            Input.held.Clear();
            quit = false;
            _frame = 0;
            Time.time = 0;
        }

        /// <summary>Runs frames for the given game seconds; false once the game has quit.</summary>
        public static bool Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / FrameTime); n > 0 && !quit; n--)
                Frame();
            return !quit;
        }

        /// <summary>
        /// Unity runs FixedUpdate and physics on a fixed timestep that can fire zero or several
        /// times in a frame. Here each frame runs them exactly once before Update, and every frame
        /// lasts exactly 0.02 s.
        /// </summary>
        private static void Frame()
        {
            var behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(Started.Add))
                Send(behaviour, "Start");
            foreach (var behaviour in behaviours)
                Send(behaviour, "FixedUpdate");
            Physics();
            foreach (var behaviour in behaviours)
                Send(behaviour, "Update");
            // The newest routine resumes first, so of several that write one value the oldest
            // writes last; routines started meanwhile wait for the next frame.
            for (int i = Routines.Count - 1; i >= 0; i--)
            {
                var routine = Routines[i];
                if (!routine.owner.gameObject.inScene
                    || routine.lastFrame < _frame && Time.time >= routine.wakeAt - Epsilon && !Advance(routine))
                    Routines.RemoveAt(i);
            }
            _frame++;
            Time.time = _frame * FrameTime;
        }

        /// <summary>Calls the message on the behaviour by name, private ones too.</summary>
        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !behaviour.gameObject.inScene)
                return;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        private static void SendAll(GameObject target, string message, object arg)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, arg);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Advance(routine))
                Routines.Add(routine);
        }

        /// <summary>Runs the routine to its next yield; false when it has ended or thrown.</summary>
        private static bool Advance(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
            routine.lastFrame = _frame;
            routine.wakeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }

        internal static void Remove(GameObject obj)
        {
            obj.inScene = false;
            objects.Remove(obj);
            for (int i = 0; i < obj.transform.childCount; i++)
                Remove(obj.transform.GetChild(i).gameObject);
        }

        /// <summary>
        /// Moves the bodies, rests them on the floors below them, and sends the enter messages for
        /// each pair of colliders that starts to touch.
        /// </summary>
        private static void Physics()
        {
            var colliders = objects.SelectMany(o => o.components.OfType<BoxCollider>()).ToList();
            var bodies = objects.Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToList();
            var floors = colliders.Where(c => !c.isTrigger && c.gameObject.GetComponent<Rigidbody>() == null).ToList();
            foreach (var body in bodies)
            {
                if (body.useGravity)
                    body.velocity.y -= Gravity * FrameTime;
                body.MovePosition(body.transform.position + body.velocity * FrameTime);

                var box = body.gameObject.GetComponent<BoxCollider>();
                if (box == null)
                    continue;
                // Unlike Unity, which pushes non-trigger colliders apart on every side, a body
                // here is only lifted onto the top of a Rigidbody-less collider whose top is at or
                // below the body's centre. Walls and other bodies are passed through.
                foreach (var floor in floors.Where(c => Touch(box, c)))
                {
                    float top = floor.transform.position.y + Size(floor).y / 2;
                    var position = body.transform.position;
                    if (top > position.y)
                        continue;
                    position.y = Math.Max(position.y, top + Size(box).y / 2);
                    body.transform.position = position;
                    body.velocity.y = Math.Max(body.velocity.y, 0);
                }
            }

            var touching = new HashSet<(BoxCollider, BoxCollider)>();
            var entered = new List<(BoxCollider, BoxCollider)>();
            foreach (var a in bodies.Select(b => b.gameObject.GetComponent<BoxCollider>()).Where(c => c != null))
            {
                foreach (var b in colliders.Where(c => c != a && !touching.Contains((c, a)) && Touch(a, c)))
                {
                    touching.Add((a, b));
                    if (!_touching.Contains((a, b)) && !_touching.Contains((b, a)))
                        entered.Add((a, b));
                }
            }
            _touching = touching;

            foreach (var (a, b) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendAll(a.gameObject, "OnTriggerEnter", b);
                    SendAll(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    SendAll(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                    SendAll(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
                }
            }
        }

        private static Vector3 Size(BoxCollider box)
        {
            var scale = box.transform.localScale;
            return new Vector3(box.size.x * scale.x, box.size.y * scale.y, box.size.z * scale.z);
        }

        /// <summary>Axis-aligned boxes around the positions; touching counts.</summary>
        private static bool Touch(BoxCollider a, BoxCollider b)
        {
            // Unity's box colliders turn with their transform; these boxes stay axis-aligned and
            // ignore rotation.
            Vector3 pa = a.transform.position, pb = b.transform.position, sa = Size(a), sb = Size(b);
            return Math.Abs(pa.x - pb.x) <= (sa.x + sb.x) / 2 + Epsilon
                && Math.Abs(pa.y - pb.y) <= (sa.y + sb.y) / 2 + Epsilon
                && Math.Abs(pa.z - pb.z) <= (sa.z + sb.z) / 2 + Epsilon;
        }
    }
}
