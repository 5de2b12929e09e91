// Stand-in for Cinemachine: virtual cameras with a Priority, and a brain on the main camera that
// puts it at the live virtual camera (the enabled one of highest Priority) after each Update.
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int Priority = 10;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase { }

    public struct AxisState { public float m_MaxSpeed; }

    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        public AxisState m_XAxis, m_YAxis;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineVirtualCameraBase live = FindObjectsOfType<CinemachineVirtualCameraBase>()
                .Where(c => c.enabled).OrderByDescending(c => c.Priority).FirstOrDefault();
            if (live == null) return;
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
