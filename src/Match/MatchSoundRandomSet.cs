/*
 * Plays a randomly chosen clip through this object's AudioSource, avoiding an immediate repeat of
 * the last clip when there is more than one.
 */
using UnityEngine;

public class MatchSoundRandomSet : MonoBehaviour
{
    public AudioClip[] ClipsToRandomise;
    private int m_poolSize = 0;
    private int m_previousChoice = -1;

    private AudioSource m_sourceComponent = null;

    void Start()
    {
        // The clip count is read once at Start, so later changes to the array are not picked up.
        m_poolSize = ClipsToRandomise.Length;
        m_sourceComponent = gameObject.GetComponent< AudioSource >();
    }

    public void PlayRandom() {
        int selectPool = m_previousChoice < 0 ? m_poolSize : m_poolSize - 1;
        int choice = Random.Range(0, selectPool);
        // Draws from one fewer slot, then shifts any draw at or above the previous pick up by one;
        // with 4 clips and previous 2, a draw of 2 becomes 3.
        if(m_previousChoice >= 0 && m_poolSize > 1 && choice >= m_previousChoice) {
            choice++;
        }
        m_previousChoice = choice;
        m_sourceComponent.clip = ClipsToRandomise[ choice ];
        m_sourceComponent.Play();
    }

    public bool IsPlaying() {
        return m_sourceComponent.isPlaying;
    }
}
