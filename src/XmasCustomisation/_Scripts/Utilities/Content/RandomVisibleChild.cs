/*
 * On Start, activates exactly one randomly chosen child and deactivates all the others; with no
 * children the loop does nothing.
 */
using UnityEngine;

public class RandomVisibleChild : MonoBehaviour {

    void Start() {

        int randomChild = Random.Range(0, transform.childCount);

        for (int i = 0; i < transform.childCount; i++) {

            transform.GetChild(i).gameObject.SetActive(i == randomChild);
        }
    }
}
