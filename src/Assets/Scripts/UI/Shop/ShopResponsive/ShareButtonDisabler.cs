using UnityEngine;

public class ShareButtonDisabler : MonoBehaviour
{
	void Start ()
    {
    }
}
