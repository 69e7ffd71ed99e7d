/*
 * Places an athlete model for a team display. Populate picks a pose (a custom one by index, or the
 * attack or defense pose from the athlete's position), moves this object's transform to it and
 * asks the athlete factory to set up the model. AthleteCompleted, run as the factory's callback
 * and again on enable, shows the model and plays the pose's animation. Setting AthleteInstance
 * triggers Populate, so PoseIndex has to be set first to take effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UiAthleteTeamPosePopulator : MonoBehaviour
{
    [Serializable]
    public struct Pose
    {
        public String Name;
        public String Animation;
        public Vector3 Postion;
        public Vector3 Rotation;
    }

    public GameObject AthleteObject;

    private AthleteInstance m_athlete;
    private int m_poseIndex = -1;
    /// <summary>
    /// Animation state name chosen by the last Populate and replayed by AthleteCompleted.
    /// </summary>
    private String m_currentPose;

    public AthleteInstance AthleteInstance
    {
        get { return m_athlete; }
        set { m_athlete = value; this.Populate(); }
    }

    public Int32 PoseIndex
    {
        get { return m_poseIndex; }
        // Setting this does not repopulate; the value is used on the next Populate, and an index
        // outside CustomPoses falls back to the attack or defense pose.
        set { m_poseIndex = value; }
    }

    public Pose AttackPose;
    public Pose DefensePose;
    public Pose[] CustomPoses;

    void OnEnable()
    {
        // Shows the model again and replays its animation when the object is re-enabled; with no
        // athlete set it does nothing.
        this.AthleteCompleted(AthleteObject);
    }

    /// <summary>
    /// Matches pose names by case-sensitive substring. Returns what GetRandom gives from all
    /// matching indices, or -1 when none match or there are no custom poses.
    /// </summary>
    public int FindCustomPose(string search)
    {
        if(this.CustomPoses == null) { return -1; }
        List<int> poses = new List<int>();
        for(int i = 0; i < this.CustomPoses.Length; i++)
        {
            if(this.CustomPoses[i].Name.Contains(search))
            {
                poses.Add(i);
            }
        }

        if(poses.Count > 0)
        {
            return poses.GetRandom();
        }

        return -1;
    }

    public void Populate()
    {
        if(this.AthleteObject == null) { return; }

        if(this.AthleteInstance == null)
        {
            AthleteObject.Hide();
            return;
        }
        else
        {
            // The model stays hidden until the factory calls AthleteCompleted.
            AthleteObject.Hide();

            // The pose moves this component's own transform, not AthleteObject.
            Transform athleteTransform = this.transform;
            if (m_poseIndex < 0 || this.CustomPoses == null || m_poseIndex >= this.CustomPoses.Length)
            {
                if (CFUtilities.IsOffensivePosition(this.AthleteInstance.Position))
                {
                    athleteTransform.localPosition = this.AttackPose.Postion;
                    athleteTransform.localRotation = Quaternion.Euler(this.AttackPose.Rotation);
                    m_currentPose = this.AttackPose.Animation;
                }
                else
                {
                    athleteTransform.localPosition = this.DefensePose.Postion;
                    athleteTransform.localRotation = Quaternion.Euler(this.DefensePose.Rotation);
                    m_currentPose = this.DefensePose.Animation;
                }
            }
            else
            {
                athleteTransform.localPosition = this.CustomPoses[m_poseIndex].Postion;
                athleteTransform.localRotation = Quaternion.Euler(this.CustomPoses[m_poseIndex].Rotation);
                m_currentPose = this.CustomPoses[m_poseIndex].Animation;
            }

            AppManager.AthleteFactory.SetupTeamAthlete(m_athlete, this.AthleteObject, AthleteModel.ModelPoseMap.None, this.AthleteCompleted, false, false, false);
        }
    }

    private void AthleteCompleted(GameObject model)
    {
        if(this.AthleteObject == null || this.AthleteInstance == null) { return; }

        this.AthleteObject.Show();

        if(!String.IsNullOrEmpty(m_currentPose))
        {
            Animator animator = this.AthleteObject.GetComponent<Animator>();
            if(animator != null)
            {
                animator.Play(m_currentPose);
            }
        }
    }
}
