/*
 * On Start, sets one randomly chosen trigger on the required Animator; with Repeat on, Trigger
 * reschedules itself through Invoke so a new random trigger fires every Delay seconds.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TriggerOnStart : MonoBehaviour {

    public string[] Triggers;
    public bool Repeat;
    public float Delay;

    private Animator m_animator;

    void Start() {

        m_animator = GetComponent<Animator>();

        Trigger();
    }

    void Trigger() {

        if (Triggers.Length == 0) {
            return;
        }

        // The int overload of Random.Range excludes the maximum, so r is always a valid index.
        int r = Random.Range(0, Triggers.Length);

        m_animator.SetTrigger( Triggers[r] );

        if (Repeat) {
            Invoke("Trigger", Delay);
        }
    }
}
