using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MelriLor.Core;
using System.IO;

namespace MelriLor.Social
{
    public class SocialSharing : Singleton<SocialSharing>
    {
        public struct ScreenshotShareInfo
        {
            public Camera TheCamera;
            public Rect ScreenshotAreaZeroToOne;
            public float ConstrainAspectRatio;
            public string FacebookShareText;
            public string TwitterShareText;
            public string ShareLink;
            public string LocalStorageName;
        }

#if UNITY_ANDROID
        public static void ShareMessage(string generic_message, string twitter_message, string app_url)
        {
            var activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
            var intent = new AndroidJavaObject("android.content.Intent", new object[] { "android.intent.action.SEND" });
            intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", twitter_message + " " + app_url);
            intent.Call<AndroidJavaObject>("setType", "text/plain");
            activity.Call("startActivity", intent.CallStatic<AndroidJavaObject>("createChooser", intent, "Share"));
        }

        public static void DoSocialScreenshot( Camera _Camera, Rect _ScreenshotAreaZeroToOne, float _ConstrainAspectRatio, string _FacebookShareText, string _TwitterShareText, string _ShareLink, string _LocalStorageName )
		{
            ScreenshotShareInfo info;
            info.TheCamera = _Camera;
            info.ScreenshotAreaZeroToOne = _ScreenshotAreaZeroToOne;
            info.ConstrainAspectRatio = _ConstrainAspectRatio;
            info.FacebookShareText = _FacebookShareText;
            info.TwitterShareText = _TwitterShareText;
            info.ShareLink = _ShareLink;
            info.LocalStorageName = _LocalStorageName;
            SocialSharing.Instance.StartCoroutine( SocialSharing.Instance.DoScreenShot( info ) );
		}

        IEnumerator DoScreenShot(ScreenshotShareInfo newShareInfo)
		{
			yield return new WaitForEndOfFrame ();

            Rect screenRect = new Rect(Screen.width * newShareInfo.ScreenshotAreaZeroToOne.xMin, Screen.height * newShareInfo.ScreenshotAreaZeroToOne.yMin, Screen.width * newShareInfo.ScreenshotAreaZeroToOne.xMax, Screen.height * newShareInfo.ScreenshotAreaZeroToOne.yMax);

            float save_width = screenRect.width - screenRect.x;
            float save_height = screenRect.height - screenRect.y;
            if (newShareInfo.ConstrainAspectRatio > 0.0f)
            {
                float myAspectRatio = save_width / save_height;
                if (newShareInfo.ConstrainAspectRatio > myAspectRatio)
                {
                    float new_height = save_width / newShareInfo.ConstrainAspectRatio;
                    screenRect.y += (save_height - new_height) * 0.5f;
                    screenRect.height = screenRect.y + new_height;
                    Debug.Log(string.Format("Constrain ratio from {0} to {1} : height {2} to {3}", myAspectRatio, newShareInfo.ConstrainAspectRatio, save_height, new_height));
                    save_height = new_height;
                }
                else if (newShareInfo.ConstrainAspectRatio < myAspectRatio)
                {
                    float new_width = save_height * newShareInfo.ConstrainAspectRatio;
                    screenRect.x += (save_width - new_width) * 0.5f;
                    screenRect.width = screenRect.x + new_width;
                    Debug.Log(string.Format("Constrain ratio from {0} to {1} : width {2} to {3}", myAspectRatio, newShareInfo.ConstrainAspectRatio, save_width, new_width));
                    save_width = new_width;
                }
            }

            Debug.Log(string.Format("DoScreenShot captures pixels... x: {0} to {1}, y: {2} to {3}\n -> Texture size is {4} by {5}", screenRect.x, screenRect.width, screenRect.y, screenRect.height, save_width, save_height));

            // create a texture
            Texture2D tex = new Texture2D((int)save_width, (int)save_height, TextureFormat.RGB24, false);
            // read the values from the inside of the Rect from the middle of the screen where Rect x,y has been set
            tex.ReadPixels(new Rect(screenRect.x, screenRect.y, save_width, save_height), 0, 0);
            tex.Apply();
            // encode texture to a PNG file to be saved to the user's phone
            byte[] screenshot = tex.EncodeToPNG();
            // destroy the temp texture so we don't use up too much device memory
			Destroy(tex);
            // make this a random GUID - in case it shoots the same screenshot at the same time it crashes
            string image_path = Application.temporaryCachePath + "/" + newShareInfo.LocalStorageName + "_ScreenShot_" + System.Guid.NewGuid().ToString() + ".png";
            // write the byte array to a file
            System.IO.File.WriteAllBytes(image_path, screenshot);

            string share_text_generic = newShareInfo.FacebookShareText + " " + newShareInfo.ShareLink;
            string share_text_generic_twitter = newShareInfo.TwitterShareText + " " + newShareInfo.ShareLink;

            //Create an Intent object in Unity
            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            //Get access to the current Context, which in Android terms defines the current state of the app.
            //This is an integral structure provided to us in UnityPlayerActivity (see the JavaDocs about Context for more information)
            AndroidJavaObject currentContext = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

            //Create the Intent Object and pass the action type
            AndroidJavaObject objIntent = new AndroidJavaObject("android.content.Intent", new object[] { "android.intent.action.SEND" });

            objIntent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", share_text_generic_twitter);

            //Creates the URI for the file saved to the place the user selected above
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + image_path);

            //Append the URI for the file into intent
            objIntent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uriObject);

            //Set the type of extra stuff we are sending
            objIntent.Call<AndroidJavaObject>("setType", "image/png");

            currentContext.Call("startActivity", objIntent.CallStatic<AndroidJavaObject>("createChooser", objIntent, "Share"));
		}

        public void OnPostSent(string channel)
		{
            Log.Debug("SocialShareManager: OnPostSent(): channel=" + channel + "\n");
		}

        public void OnPostFailed(string error)
		{
            Log.Debug("SocialShareManager: OnPostFailed(): error=" + error + "\n");
		}



#else

        public static void ShareMessage(string generic_message, string twitter_message, string app_url)
		{
            // Do nothing
		}

        public static void DoSocialScreenshot(Camera _Camera, Rect _ScreenshotAreaZeroToOne, float _ConstrainAspectRatio, string _FacebookShareText, string _TwitterShareText, string _ShareLink, string _LocalStorageName )
		{
			// Do nothing
		}
#endif
    }
}
