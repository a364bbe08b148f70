// Stand-in for Unity's 2D physics (UnityEngine: Collider2D, BoxCollider2D, PolygonCollider2D, Rigidbody2D,
// Collision2D, RaycastHit2D, LayerMask, Physics2D.Raycast). Bodies move by their velocity each frame; contacts
// are not detected: the host reports them with SendMessage, as the engine would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        object shapeKey;
        Vector2[][] outlines;

        internal virtual IEnumerable<Vector2[]> LocalPaths() => Enumerable.Empty<Vector2[]>();
        internal virtual object Shape() => null;

        /// <summary>The collider's closed outlines in world space, made again when it moves or changes.</summary>
        internal Vector2[][] Outlines()
        {
            var key = (transform.position, transform.rotation, transform.lossyScale, Shape());
            if (!key.Equals(shapeKey))
            {
                shapeKey = key;
                outlines = LocalPaths().Where(p => p.Length > 2)
                    .Select(p => p.Select(point => (Vector2)transform.TransformPoint(point)).ToArray()).ToArray();
            }
            return outlines;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override object Shape() => (size, offset);

        internal override IEnumerable<Vector2[]> LocalPaths()
        {
            Vector2 half = size / 2;
            yield return new[] { offset - half, offset + new Vector2(half.x, -half.y), offset + half, offset + new Vector2(-half.x, half.y) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]>();
        int version;

        public int pathCount
        {
            get => paths.Count;
            set
            {
                version++;
                while (paths.Count > value) paths.RemoveAt(paths.Count - 1);
                while (paths.Count < value) paths.Add(new Vector2[0]);
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            version++;
            paths[index] = (Vector2[])points.Clone();
        }

        public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
        internal override object Shape() => version;
        internal override IEnumerable<Vector2[]> LocalPaths() => paths;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;

        /// <summary>
        /// The position is ignored and force / mass goes straight into velocity, like an impulse
        /// without torque, unlike Unity's default ForceMode2D.Force, which acts over the time step
        /// and turns the body about the point.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position) => velocity += force / mass;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider) { this.collider = collider; }
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only these two names are known, so built-in layers such as Water or UI give -1 here,
        /// unlike Unity.
        /// </summary>
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "Opaque", 10 } };

        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out var layer) ? layer : -1;
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Sum(l => 1 << l);
    }

    public static class Physics2D
    {
        const float Epsilon = 1e-4f;

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>The nearest crossing of the ray with an edge of an enabled collider on a layer of the mask;
        /// the edge's normal is turned against the ray. A collider that holds the ray's start is not hit, nor
        /// a crossing nearer than a small epsilon.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { distance = float.MaxValue };
            Vector2 dir = direction.normalized;
            var colliders = Engine.objects.Where(go => (layerMask & (1 << go.layer)) != 0 && go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled);
            foreach (var collider in colliders)
            {
                var paths = collider.Outlines();
                // Unity, with queriesStartInColliders on by default, would instead report such a
                // collider as a hit at distance 0.
                if (paths.Any(p => Inside(p, origin) && !OnEdge(p, origin))) continue;
                foreach (var path in paths)
                {
                    // A ray that starts on the outline hits it only when it goes in, not when it leaves.
                    float nearest = Inside(path, origin + dir * (10 * Epsilon)) ? -Epsilon : Epsilon;
                    for (int i = 0; i < path.Length; i++)
                    {
                        Vector2 a = path[i], edge = path[(i + 1) % path.Length] - a;
                        float denominator = Cross(dir, edge);
                        if (Math.Abs(denominator) < 1e-9f) continue;
                        float t = Cross(a - origin, edge) / denominator, u = Cross(a - origin, dir) / denominator;
                        if (u < 0 || u > 1 || t <= nearest || t > distance || t >= hit.distance) continue;
                        Vector2 normal = new Vector2(-edge.y, edge.x).normalized;
                        hit = new RaycastHit2D
                        {
                            collider = collider,
                            point = origin + dir * t,
                            normal = Vector2.Dot(normal, dir) > 0 ? -normal : normal,
                            distance = Math.Max(t, 0)
                        };
                    }
                }
            }
            return hit.collider is null ? default : hit;
        }

        static bool Inside(Vector2[] path, Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
            {
                Vector2 a = path[j], b = path[i];
                if ((b.y > point.y) != (a.y > point.y) && point.x < a.x + (point.y - a.y) * (b.x - a.x) / (b.y - a.y))
                    inside = !inside;
            }
            return inside;
        }

        static bool OnEdge(Vector2[] path, Vector2 point)
        {
            for (int i = 0; i < path.Length; i++)
            {
                Vector2 a = path[i], edge = path[(i + 1) % path.Length] - a;
                float along = Mathf.Clamp(Vector2.Dot(point - a, edge) / Vector2.Dot(edge, edge), 0, 1);
                if ((a + edge * along - point).magnitude <= Epsilon) return true;
            }
            return false;
        }
    }
}
