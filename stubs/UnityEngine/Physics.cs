// Stand-in for the Unity engine's physics and navigation (UnityEngine.Collider, BoxCollider,
// CapsuleCollider, SphereCollider, Rigidbody, Physics.Linecast and UnityEngine.AI). Linecast
// tests the segment against the axis-aligned boxes of solid BoxColliders; the level is one flat
// walkable NavMesh, and an agent walks straight to its destination at its speed.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { Ignore }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float height = 2f, radius = 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
    }

    public static class Physics
    {
        /// <summary>True when a solid box on one of the mask's layers lies across start to end.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (box.isTrigger || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 c = box.transform.TransformPoint(box.center), h = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
                if (SegmentHitsBox(start, end, c - h, c + h)) return true;
            }
            return false;
        }

        static bool SegmentHitsBox(Vector3 a, Vector3 b, Vector3 min, Vector3 max)
        {
            float t0 = 0f, t1 = 1f;
            float[] s = { a.x, a.y, a.z }, d = { b.x - a.x, b.y - a.y, b.z - a.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(d[i]) < 1e-9f)
                {
                    if (s[i] < lo[i] || s[i] > hi[i]) return false;
                    continue;
                }
                float u = (lo[i] - s[i]) / d[i], v = (hi[i] - s[i]) / d[i];
                if (u > v) (u, v) = (v, u);
                t0 = Mathf.Max(t0, u);
                t1 = Mathf.Min(t1, v);
                if (t0 > t1) return false;
            }
            return true;
        }
    }
}

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { LowQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // The maxDistance and areaMask arguments are ignored, and the call always succeeds
            // with the input point unchanged. Unity returns false when no NavMesh point lies
            // within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, radius = 0.5f, height = 2f, stoppingDistance;
        public ObstacleAvoidanceType obstacleAvoidanceType;
        public Vector3 destination;
        bool hasPath;

        /// <summary>
        /// The agent counts as on the NavMesh whenever it is enabled, wherever it stands. Unity
        /// checks whether the agent is actually placed on a NavMesh.
        /// </summary>
        public bool isOnNavMesh => enabled;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() { hasPath = false; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            return true;
        }

        internal override void EngineStep(float dt)
        {
            if (!hasPath) return;
            Vector3 to = destination - transform.position;
            to.y = 0f;
            float left = to.magnitude;
            if (left <= Mathf.Max(stoppingDistance, 1e-3f)) { hasPath = false; return; }
            transform.rotation = Quaternion.LookRotation(to);
            transform.position += to / left * Mathf.Min(left, speed * dt);
        }
    }
}
