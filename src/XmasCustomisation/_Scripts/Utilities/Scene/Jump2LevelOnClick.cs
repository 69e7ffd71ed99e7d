/*
 * OnClick loads the scene whose build index is Level, replacing the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Jump2LevelOnClick : MonoBehaviour {

    public int Level;

    public void OnClick() {

        SceneManager.LoadScene(Level);
    }
}
