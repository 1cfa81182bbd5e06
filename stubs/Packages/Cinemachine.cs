// Stand-in for Cinemachine: virtual cameras with Priority, a FreeLook orbiting its Follow target, impulses printed,
// and a brain that puts the main camera on the live virtual camera each frame.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct AxisState
    {
        public float Value;
    }

    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
        private static int enableCount;
        public int Priority = 10;
        public Transform Follow;
        public Transform LookAt;
        internal int enableOrder; // breaks Priority ties: the most recently enabled wins

        private void OnEnable()
        {
            enableOrder = ++enableCount;
        }

        internal virtual float FieldOfView
        {
            get { return -1f; }
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };

        internal override float FieldOfView
        {
            get { return m_Lens.FieldOfView; }
        }
    }

    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        public AxisState m_XAxis;
        public AxisState m_YAxis = new AxisState { Value = 0.5f };
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };

        internal override float FieldOfView
        {
            get { return m_Lens.FieldOfView; }
        }

        // Three rigs (height, radius) at Y = 0, 0.5 and 1, doubled, orbiting Follow at angle X.
        internal void Orbit()
        {
            m_XAxis.Value = Mathf.Repeat(m_XAxis.Value + 180f, 360f) - 180f;
            m_YAxis.Value = Mathf.Clamp01(m_YAxis.Value);
            float y = m_YAxis.Value;
            float height = y < 0.5f ? Mathf.Lerp(0.4f, 2.5f, y * 2f) : Mathf.Lerp(2.5f, 4.5f, y * 2f - 1f);
            float radius = y < 0.5f ? Mathf.Lerp(1.3f, 3f, y * 2f) : Mathf.Lerp(3f, 1.75f, y * 2f - 1f);
            transform.position = Follow.position + Quaternion.Euler(0f, m_XAxis.Value, 0f) * new Vector3(0f, height * 2f, -radius * 2f);
            CinemachineBrain.Aim(transform, LookAt != null ? LookAt : Follow);
        }
    }

    /// <summary>
    /// This class is empty here, whereas Cinemachine's orbital transposer moves the camera around
    /// its Follow target.
    /// </summary>
    public class CinemachineOrbitalTransposer : MonoBehaviour
    {
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse()
        {
            // This only logs. Cinemachine instead sends the impulse to its listeners, which shake
            // the camera.
            Engine.Log("impulse " + name + " at " + transform.position);
        }
    }

    public static class CinemachineBrain
    {
        // Called by the player loop after LateUpdate.
        internal static void UpdateCameras()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (var cam in Engine.Active<CinemachineVirtualCameraBase>())
            {
                if (!cam.enabledSelf)
                {
                    continue;
                }
                // A plain virtual camera here ignores Follow and only turns to its LookAt target.
                // Cinemachine would move it with its Body component.
                if (cam is CinemachineFreeLook freeLook && freeLook.Follow != null)
                {
                    freeLook.Orbit();
                }
                else if (cam is CinemachineVirtualCamera && cam.LookAt != null)
                {
                    Aim(cam.transform, cam.LookAt);
                }
                if (live == null || cam.Priority > live.Priority || (cam.Priority == live.Priority && cam.enableOrder > live.enableOrder))
                {
                    live = cam;
                }
            }
            Camera main = Camera.main;
            if (live != null && main != null)
            {
                // The main camera cuts straight to the live camera, whereas Cinemachine's brain
                // blends between cameras by default.
                main.transform.position = live.transform.position;
                main.transform.rotation = live.transform.rotation;
                if (live.FieldOfView > 0f)
                {
                    main.fieldOfView = live.FieldOfView;
                }
            }
        }

        internal static void Aim(Transform camera, Transform target)
        {
            Vector3 direction = target.position - camera.position;
            if (direction.sqrMagnitude > 1e-8f)
            {
                camera.rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }
    }
}
