/*
 * Destroys its game object Delay seconds after Start by invoking Destroy by name.
 */
using UnityEngine;

[AddComponentMenu("College Football/Effects/Destroy After Delay")]
public class DestroyAfterDelay : MonoBehaviour {
  public float Delay;

	void Start () {
    Invoke("Destroy", Delay);
	}
	
  public void Destroy() {
    UnityEngine.Object.DestroyObject(gameObject);
  }
}
