// A stand-in for the game engine's API: the camera, its projection and the conversions between
// screen (pixels, origin bottom-left), viewport (0 to 1) and world coordinates.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        // The enabled camera on an active object tagged "MainCamera", or null.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects)
                {
                    if (go == null || !go.activeInHierarchy || go.tag != "MainCamera")
                    {
                        continue;
                    }
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        internal float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // Half the height and half the width of the view at a distance along the forward axis.
        private void HalfExtents(float distance, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        internal Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion rot = transform.rotation;
            Vector3 d = position - transform.position;
            float z = Vector3.Dot(d, rot * Vector3.forward);
            HalfExtents(z, out float hw, out float hh);
            float vx = 0.5f + Vector3.Dot(d, rot * Vector3.right) / (2f * hw);
            float vy = 0.5f + Vector3.Dot(d, rot * Vector3.up) / (2f * hh);
            return new Vector3(vx, vy, z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Quaternion rot = transform.rotation;
            HalfExtents(position.z, out float hw, out float hh);
            return transform.position
                + rot * Vector3.forward * position.z
                + rot * Vector3.right * ((position.x - 0.5f) * 2f * hw)
                + rot * Vector3.up * ((position.y - 0.5f) * 2f * hh);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Math.Max(1, Screen.width), position.y / Math.Max(1, Screen.height), position.z);
        }

        // A ray from the near plane through the viewport point (parallel to forward when orthographic).
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
