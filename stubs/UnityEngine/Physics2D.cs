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

        /// <summary>The collider's closed outlines in world space.</summary>
        internal virtual IEnumerable<Vector2[]> WorldPaths() => Enumerable.Empty<Vector2[]>();

        internal Vector2[] ToWorld(IEnumerable<Vector2> points) => points.Select(p => (Vector2)transform.TransformPoint(p)).ToArray();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override IEnumerable<Vector2[]> WorldPaths()
        {
            Vector2 half = size / 2;
            yield return ToWorld(new[]
            {
                offset - half, offset + new Vector2(half.x, -half.y), offset + half, offset + new Vector2(-half.x, half.y)
            });
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]>();

        public int pathCount
        {
            get => paths.Count;
            set
            {
                while (paths.Count > value) paths.RemoveAt(paths.Count - 1);
                while (paths.Count < value) paths.Add(new Vector2[0]);
            }
        }

        public void SetPath(int index, Vector2[] points) => paths[index] = (Vector2[])points.Clone();
        public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
        internal override IEnumerable<Vector2[]> WorldPaths() => paths.Select(ToWorld);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;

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
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "Opaque", 10 } };

        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out var layer) ? layer : -1;
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Sum(l => 1 << l);
    }

    public static class Physics2D
    {
        const float Epsilon = 1e-4f;

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>The nearest crossing of the ray with an edge of an enabled collider on a layer of the mask;
        /// the edge's normal is turned against the ray. A collider that holds the ray's start is not hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { distance = float.MaxValue };
            Vector2 dir = direction.normalized;
            var colliders = Engine.objects.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled);
            foreach (var collider in colliders)
            {
                var paths = collider.WorldPaths().Where(p => p.Length > 2).ToList();
                if (paths.Any(p => Holds(p, origin))) continue;
                foreach (var path in paths)
                    for (int i = 0; i < path.Length; i++)
                    {
                        Vector2 a = path[i], edge = path[(i + 1) % path.Length] - a;
                        float denominator = Cross(dir, edge);
                        if (Math.Abs(denominator) < 1e-9f) continue;
                        float t = Cross(a - origin, edge) / denominator, u = Cross(a - origin, dir) / denominator;
                        if (u < 0 || u > 1 || t <= Epsilon || t > distance || t >= hit.distance) continue;
                        Vector2 normal = new Vector2(-edge.y, edge.x).normalized;
                        hit = new RaycastHit2D
                        {
                            collider = collider,
                            point = origin + dir * t,
                            normal = Vector2.Dot(normal, dir) > 0 ? -normal : normal,
                            distance = t
                        };
                    }
            }
            return hit.collider is null ? default : hit;
        }

        /// <summary>Strictly inside the outline: not on an edge.</summary>
        static bool Holds(Vector2[] path, Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
            {
                Vector2 a = path[j], b = path[i], edge = b - a;
                float along = Mathf.Clamp(Vector2.Dot(point - a, edge) / Vector2.Dot(edge, edge), 0, 1);
                if ((a + edge * along - point).magnitude <= Epsilon) return false;
                if ((b.y > point.y) != (a.y > point.y) && point.x < a.x + (point.y - a.y) * edge.x / edge.y)
                    inside = !inside;
            }
            return inside;
        }
    }
}
