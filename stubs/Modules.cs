// Stand-in for the Unity engine (not Unity itself): time, random numbers, settings, the log, and the
// components that the scripts use. Nothing is drawn or heard, and there is no physics: what physics
// would report, the host reports (GameObject.SendMessage, ParticleSystem.Hit).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public static class Time {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Engine.Frame sets this to timeScale / 60 every frame, a fixed 60 Hz clock, while Unity
        /// measures the real frame time.
        /// </summary>
        public static float deltaTime = 1 / 60f;
    }

    public static class Random {
        static System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class PlayerPrefs {
        static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key) => ints.GetValueOrDefault(key);
        /// <summary>
        /// Kept in memory for this process only, unlike Unity's PlayerPrefs, which are saved to
        /// disk.
        /// </summary>
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Debug {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public struct RaycastHit {
        public Collider collider;
    }

    public static class Physics {
        // No physics: a ray hits nothing.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = default;
            return false;
        }
    }

    public class HideInInspector : System.Attribute { }

    public class Camera : Behaviour {
        public static Camera main => Engine.objects.FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>();
    }

    public class Collider : Component {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class Animator : Behaviour {
        Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => values[name] = value;
        public bool GetBool(string name) => values.TryGetValue(name, out object v) && (bool)v;
        public void SetInteger(string name, int value) => values[name] = value;
        /// <summary>
        /// Does nothing in this stub; Unity's Play switches the animator to the named state.
        /// </summary>
        public void Play(string stateName) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }

    public class Texture : Object { }

    public class Material : Object {
        public Texture mainTexture;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component {
        public Material material;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public struct ParticleCollisionEvent {
        public Vector3 intersection;
        internal GameObject other;
    }

    public class ParticleSystem : Component {
        /// <summary>
        /// Only Emit changes this and nothing ever lowers it, unlike Unity, where particles expire
        /// and the count falls.
        /// </summary>
        public int particleCount;
        ParticleCollisionEvent last;

        public void Emit(int count) => particleCount += count;
        /// <summary>
        /// Fixed at 1 because Hit keeps only the last event; Unity returns the number of collision
        /// events the system holds.
        /// </summary>
        public int GetSafeCollisionEventSize() => 1;

        public int GetCollisionEvents(GameObject go, ParticleCollisionEvent[] collisionEvents) {
            if (last.other != go)
                return 0;
            collisionEvents[0] = last;
            return 1;
        }

        // Stand-in only: a particle struck other at point, as physics would report it.
        public void Hit(GameObject other, Vector3 point) {
            last = new ParticleCollisionEvent { intersection = point, other = other };
            gameObject.SendMessage("OnParticleCollision", other);
        }
    }
}

namespace UnityEngine.UI {

    public class Text : Behaviour {
        public string text;
    }
}

namespace UnityEngine.AI {

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath {
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        internal Vector3 end;
    }

    // No navigation mesh: the agent walks straight to its destination.
    public class NavMeshAgent : Behaviour {
        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 velocity;
        Vector3? destination;

        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public float remainingDistance => destination == null ? 0 : Vector3.Distance(transform.position, destination.Value);

        public bool SetDestination(Vector3 target) {
            destination = target;
            return true;
        }

        public bool CalculatePath(Vector3 target, NavMeshPath path) {
            path.end = target;
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public bool SetPath(NavMeshPath path) => SetDestination(path.end);

        internal void Move() {
            velocity = Vector3.zero;
            if (remainingDistance <= stoppingDistance)
                return;
            Vector3 way = destination.Value - transform.position;
            velocity = way.normalized * speed;
            transform.position = speed * Time.deltaTime >= way.magnitude ? destination.Value : transform.position + velocity * Time.deltaTime;
        }
    }
}
