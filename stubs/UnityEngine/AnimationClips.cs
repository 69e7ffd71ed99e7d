// Stand-in for the Unity members that the match and team screens call and the base stand-in lacks:
// MaterialPropertyBlock.GetVector, RuntimeAnimatorController.animationClips, AnimationClip.SampleAnimation
// and Animator.StopPlayback. Animation keeps state only: sampling a clip puts the object's Animator in that
// clip's state at the sampled time; the animator never records, so there is no playback to stop.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class MaterialPropertyBlock
    {
        public Vector4 GetVector(string name)
        {
            object v;
            if (!m_properties.TryGetValue(name, out v)) return Vector4.zero;
            if (v is Vector4) return (Vector4)v;
            if (v is Color) return (Color)v;
            return Vector4.zero;
        }

        public Vector4 GetVector(int nameID) { return GetVector(Shader.NameOf(nameID)); }
    }

    public partial class RuntimeAnimatorController
    {
        [SerializeField] private List<AnimationClip> m_animationClips = new List<AnimationClip>();

        /// <summary>The clips that the controller's states play.</summary>
        public AnimationClip[] animationClips { get { return m_animationClips.ToArray(); } }
    }

    public sealed partial class AnimationClip
    {
        /// <summary>Poses the object as the clip does at the given time: its Animator goes to this clip's state.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
            if (go == null) return;
            Animator animator = go.GetComponent<Animator>();
            if (animator != null)
            {
                animator.Play(name, -1, length > 0f ? time / length : 0f);
            }
        }
    }

    public partial class Animator
    {
        /// <summary>Leaves the recorder's playback mode: the stand-in never records, so it stays as it is.</summary>
        public void StopPlayback() { }
    }
}
