// Stand-in for the Unity engine (not Unity itself): the frame loop that runs the scripts, their
// coroutines and timers, the agents' walking and the end-of-frame Destroy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine {

    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> doomed = new List<Object>();
        internal static int frame;

        // Drops every object of the last level, as loading a new scene would.
        public static void Reset() {
            objects.Clear();
            routines.Clear();
            doomed.Clear();
            Time.timeScale = 1;
        }

        public static void Run(float seconds) {
            for (int i = 0; i < (int)System.MathF.Round(seconds * 60); i++)
                Frame();
        }

        public static void Frame() {
            frame++;
            Time.deltaTime = Time.timeScale / 60;
            List<Component> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
            List<MonoBehaviour> scripts = live.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour s in scripts.Where(s => !s.awoken)) {
                s.awoken = true;
                s.Call("Awake");
            }
            foreach (MonoBehaviour s in scripts.Where(s => !s.started)) {
                s.started = true;
                s.Call("Start");
            }
            foreach (MonoBehaviour s in scripts.Where(s => s.enabled))
                s.Call("Update");
            foreach (NavMeshAgent agent in live.OfType<NavMeshAgent>())
                agent.Move();
            // Routines started this frame wait for the next one.
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.born < frame)
                    c.done = c.owner == null || !c.owner.gameObject.activeInHierarchy || !c.Step();
            routines.RemoveAll(c => c.done);
            foreach (Object o in doomed.ToArray())
                Kill(o);
            doomed.Clear();
        }

        static void Kill(Object o) {
            o.destroyed = true;
            if (o is Component c)
                c.gameObject.components.Remove(c);
            if (o is GameObject g) {
                objects.Remove(g);
                g.transform.parent?.children.Remove(g.transform);
                foreach (Component k in g.components)
                    k.destroyed = true;
                foreach (Transform child in g.transform.children.ToArray())
                    Kill(child.gameObject);
            }
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal int born;
        internal bool done;
        object wait;
        float left;

        // Runs the routine on to its next yield once its wait is over; false when it has ended.
        internal bool Step() {
            // The margin keeps float sums of the frame time from costing a whole frame.
            if (wait is WaitForSeconds && (left -= Time.deltaTime) > 1e-4f)
                return true;
            if (wait is WaitUntil until && !until.predicate())
                return true;
            if (!routine.MoveNext())
                return false;
            wait = routine.Current;
            left = (wait as WaitForSeconds)?.seconds ?? 0;
            return true;
        }
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public class WaitUntil {
        internal System.Func<bool> predicate;

        public WaitUntil(System.Func<bool> predicate) {
            this.predicate = predicate;
        }
    }
}
