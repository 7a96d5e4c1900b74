// A stand-in for the game engine's API: Transform, holding local position, rotation and scale
// relative to its parent, so that children follow their parent.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 lp = Vector3.zero, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();

        public Vector3 localScale
        {
            get => ls;
            set => ls = value;
        }

        public Vector3 position
        {
            get => p == null ? lp : p.TransformPoint(lp);
            set => lp = p == null ? value : p.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => lr = p == null ? value : Inverse(p.rotation) * value;
        }

        internal Vector3 lossyScale => p == null ? ls : Mul(p.lossyScale, ls);

        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public Vector3 up => rotation * new Vector3(0, 1, 0);

        internal Transform root => p == null ? this : p.root;

        /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get => p;
            set => SetParent(value);
        }

        internal void SetParent(Transform parent)
        {
            for (Transform t = parent; t != null; t = t.p)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            p?.kids.Remove(this);
            p = parent;
            p?.kids.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            ls = p == null ? worldScale : Div(worldScale, p.lossyScale);
            if (p != null && p.go.prefab && !go.prefab)
            {
                Engine.MakePrefab(go);
            }
        }

        internal Vector3 TransformPoint(Vector3 point) => position + rotation * Mul(lossyScale, point);

        internal Vector3 InverseTransformPoint(Vector3 point) => Div(Inverse(rotation) * (point - position), lossyScale);

        public void LookAt(Transform target) => LookAt(target.position, new Vector3(0, 1, 0));

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, new Vector3(0, 1, 0));

        internal void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.x * d.x + d.y * d.y + d.z * d.z > 1e-10f)
            {
                rotation = Quaternion.LookRotation(d, worldUp);
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}
