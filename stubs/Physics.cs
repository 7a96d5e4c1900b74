// A stand-in for the game engine's API: colliders and physics queries (raycasts, capsule checks,
// sphere overlaps). Boxes and meshes are axis-aligned (rotation ignored); layers and masks are honoured.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        // The collider's shape in world space, as an axis-aligned box.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The point of the collider nearest to a point (the point itself when it is inside).
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        // Where a ray (normalized direction) enters the collider; a ray starting inside does not hit it.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            Bounds b = bounds;
            if (!b.IntersectRay(ray, out distance) || distance <= 0f)
            {
                return false;
            }
            Vector3 p = ray.GetPoint(distance) - b.center;
            Vector3 e = b.extents;
            float best = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float gap = Math.Abs(Math.Abs(p[i]) - e[i]);
                if (gap < best)
                {
                    best = gap;
                    normal = Vector3.zero;
                    normal[i] = ray.direction[i] > 0f ? -1f : 1f;
                }
            }
            return true;
        }

        internal static Vector3 AbsScale(Vector3 s) => new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.localScale;
                return new Bounds(transform.position + Vector3.Scale(center, scale), Vector3.Scale(size, AbsScale(scale)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        internal Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        private Vector3 WorldCenter => transform.position + Vector3.Scale(center, transform.localScale);

        private float WorldRadius
        {
            get
            {
                Vector3 s = AbsScale(transform.localScale);
                return radius * Math.Max(s.x, Math.Max(s.y, s.z));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 d = position - c;
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float cc = oc.sqrMagnitude - r * r;
            if (cc <= 0f)
            {
                return false;
            }
            float b = Vector3.Dot(oc, ray.direction);
            float disc = b * b - cc;
            if (disc < 0f)
            {
                return false;
            }
            distance = -b - (float)Math.Sqrt(disc);
            if (distance < 0f)
            {
                return false;
            }
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get
            {
                Mesh mesh = sharedMesh;
                // Unlike the engine, where a MeshCollider without a mesh collides with nothing,
                // this stub reads the MeshFilter's mesh on every use and, with none there either,
                // falls back to a zero-size box at the position, which OverlapSphere and
                // CheckCapsule can still find.
                if (mesh == null)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    mesh = filter != null ? filter.sharedMesh : null;
                }
                if (mesh == null)
                {
                    return base.bounds;
                }
                // The mesh collides as its whole axis-aligned bounding box in this stub, not as
                // its triangles as in the engine, so hollows and empty corners of that box still
                // count as hits.
                Bounds local = mesh.bounds;
                Vector3 scale = transform.localScale;
                return new Bounds(transform.position + Vector3.Scale(local.center, scale), Vector3.Scale(local.size, AbsScale(scale)));
            }
        }
    }

    public static class Physics
    {
        internal const int IgnoreRaycastLayer = 1 << 2;
        internal const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        internal const int AllLayers = ~0;

        // Enabled colliders on active in-scene objects whose layer is in the mask.
        private static List<Collider> Colliders(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c != null && c.enabled)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            if (ray.direction.sqrMagnitude == 0f)
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Intersect(ray, out float d, out Vector3 n) && d <= maxDistance && (!found || d < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // Whether any collider comes within radius of the segment from start to end.
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in Colliders(layerMask))
            {
                if (SegmentDistance(c, start, end) <= radius)
                {
                    return true;
                }
            }
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // The distance to a convex shape is convex along the segment: a ternary search finds its minimum.
        private static float SegmentDistance(Collider c, Vector3 a, Vector3 b)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60 && hi - lo > 1e-6f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (PointDistance(c, Vector3.Lerp(a, b, m1)) <= PointDistance(c, Vector3.Lerp(a, b, m2)))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            float best = Math.Min(PointDistance(c, a), PointDistance(c, b));
            return Math.Min(best, PointDistance(c, Vector3.Lerp(a, b, (lo + hi) * 0.5f)));
        }

        private static float PointDistance(Collider c, Vector3 p) => (c.ClosestPoint(p) - p).magnitude;
    }
}
