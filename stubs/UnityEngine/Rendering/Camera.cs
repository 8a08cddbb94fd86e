// Stand-in for the Unity engine: a perspective camera looking along its transform's forward (+z),
// projecting onto the stand-in's Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Every Camera made, in order, so main can pick the first live one.
        private static readonly List<Camera> all = new List<Camera>();

        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;

        public Camera()
        {
            all.Add(this);
        }

        /// <summary>
        /// The first enabled Camera on an active scene object (not a prefab template). The
        /// stand-in has no tags, so it doesn't look for "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c == null);
                foreach (Camera camera in all)
                {
                    if (camera.enabled && camera.gameObject.inScene && camera.gameObject.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Vertical field of view, in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
        }

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
        }

        /// <summary>
        /// Pixels from the screen's bottom-left corner; z is the distance in front of the camera
        /// (negative behind it).
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Quaternion r = transform.rotation;
            // Into the camera's own axes: the inverse rotation of the offset.
            Vector3 local = Rotate(-r.x, -r.y, -r.z, r.w, position - transform.position);
            float tan = HalfFovTan();
            float x = (local.x / (local.z * tan * Aspect()) + 1f) * 0.5f * Screen.width;
            float y = (local.y / (local.z * tan) + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }

        /// <summary>The ray from the near plane through a screen point, in world space.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = HalfFovTan();
            Vector3 through = new Vector3(
                (position.x / Screen.width * 2f - 1f) * tan * Aspect(),
                (position.y / Screen.height * 2f - 1f) * tan,
                1f);
            Quaternion r = transform.rotation;
            Vector3 direction = Rotate(r.x, r.y, r.z, r.w, through);
            // through has z = 1, so scaling it by the near distance lands on the near plane.
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        private float HalfFovTan()
        {
            return MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
        }

        private static float Aspect()
        {
            return (float)Screen.width / Screen.height;
        }

        // Rotates v by the unit quaternion q = (x, y, z, w): with t = 2 (q x v), v + w t + q x t.
        private static Vector3 Rotate(float x, float y, float z, float w, Vector3 v)
        {
            float tx = 2f * (y * v.z - z * v.y);
            float ty = 2f * (z * v.x - x * v.z);
            float tz = 2f * (x * v.y - y * v.x);
            return new Vector3(
                v.x + w * tx + (y * tz - z * ty),
                v.y + w * ty + (z * tx - x * tz),
                v.z + w * tz + (x * ty - y * tx));
        }
    }
}
