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
            // Into the camera's own axes: the inverse rotation of the offset.
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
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
            Vector3 direction = transform.rotation * through;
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
    }
}
