// Stand-in for Cinemachine's Cinemachine.CinemachineStateDrivenCamera (Cinemachine, a Unity package, is not part of this project).
// A virtual camera whose children are virtual cameras: it shows the child its instructions give for the state the
// animated target's layer is in (matched on the full-path or short-name hash; the first active child when none
// matches), and when the child changes it blends from the old one by the custom blend for the pair, or the default.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineStateDrivenCamera : CinemachineVirtualCameraBase
    {
        [System.Serializable]
        public struct Instruction
        {
            public int m_FullHash;
            public CinemachineVirtualCameraBase m_VirtualCamera;
        }

        public Animator m_AnimatedTarget;
        public int m_LayerIndex;
        public Instruction[] m_Instructions = new Instruction[0];
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 0.5f);
        public CinemachineBlenderSettings m_CustomBlends;

        CinemachineVirtualCameraBase m_LiveChild;
        CinemachineVirtualCameraBase m_BlendFrom;
        CinemachineBlendDefinition m_Blend;
        float m_BlendTime;

        internal override CameraState ComputeState(float deltaTime)
        {
            CinemachineVirtualCameraBase next = ChooseCurrentCamera();
            if (next == null)
            {
                return new CameraState { Position = transform.position, Orientation = transform.rotation, FieldOfView = LensSettings.Default.FieldOfView };
            }

            if (next != m_LiveChild)
            {
                m_BlendFrom = m_LiveChild;
                m_Blend = m_DefaultBlend;
                if (m_CustomBlends != null && m_BlendFrom != null)
                {
                    m_Blend = m_CustomBlends.GetBlendForVirtualCameras(m_BlendFrom.name, next.name, m_DefaultBlend);
                }
                m_BlendTime = 0f;
                m_LiveChild = next;
            }
            else
            {
                m_BlendTime += deltaTime;
            }

            CameraState state = next.State;
            if (m_BlendFrom != null && m_BlendFrom.isActiveAndEnabled && m_Blend.m_Style != CinemachineBlendDefinition.Style.Cut && m_BlendTime < m_Blend.m_Time)
            {
                state = CameraState.Lerp(m_BlendFrom.State, state, m_Blend.Evaluate(m_BlendTime / m_Blend.m_Time));
            }
            else
            {
                m_BlendFrom = null;
            }
            return state;
        }

        CinemachineVirtualCameraBase ChooseCurrentCamera()
        {
            CinemachineVirtualCameraBase best = null;
            if (m_AnimatedTarget != null)
            {
                AnimatorStateInfo info = m_AnimatedTarget.GetCurrentAnimatorStateInfo(m_LayerIndex);
                foreach (Instruction instruction in m_Instructions)
                {
                    CinemachineVirtualCameraBase vcam = instruction.m_VirtualCamera;
                    if ((instruction.m_FullHash == info.fullPathHash || instruction.m_FullHash == info.shortNameHash)
                        && vcam != null && vcam.isActiveAndEnabled && (best == null || vcam.Priority > best.Priority))
                    {
                        best = vcam;
                    }
                }
            }

            if (best == null)
            {
                foreach (Transform child in transform)
                {
                    CinemachineVirtualCameraBase vcam = child.GetComponent<CinemachineVirtualCameraBase>();
                    if (vcam != null && vcam.isActiveAndEnabled)
                    {
                        return vcam;
                    }
                }
            }
            return best;
        }
    }
}
