/*
 * Stores a non-empty entered user ID in the static AuthId, then loads the AppStart scene; empty
 * input does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QACustomerSupportLogin : MonoBehaviour
{
    public InputField UserIdInput;

    public static string AuthId;

    public void OnLoginPressed()
    {
        if (!string.IsNullOrEmpty(UserIdInput.text))
        {
            AuthId = UserIdInput.text;

            SceneManager.LoadScene("AppStart");
        }
    }
}
