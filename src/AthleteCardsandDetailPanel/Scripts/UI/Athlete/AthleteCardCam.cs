/*
 * In every late frame, edit mode included, sets this camera's viewport to the screen area that
 * Card covers as seen by MainCamera, so this camera draws only over the card.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class AthleteCardCam : MonoBehaviour
{
  public Camera MainCamera;
  public RectTransform Card;

  void LateUpdate()
  {
     Vector3[] worldCorners = new Vector3[4];
     Card.GetWorldCorners(worldCorners);
 
     // Corners 0 and 2 are bottom-left and top-right.
     Vector3 bottomLeft = RectTransformUtility.WorldToScreenPoint(MainCamera, worldCorners[0]);
     Vector3 topRight = RectTransformUtility.WorldToScreenPoint(MainCamera, worldCorners[2]);

     Camera cam = GetComponent<Camera>();
     Vector3 size = topRight - bottomLeft;
     Rect rect = new Rect(bottomLeft.x / MainCamera.pixelWidth, bottomLeft.y / MainCamera.pixelHeight, size.x / MainCamera.pixelWidth, size.y / MainCamera.pixelHeight);
     cam.rect = rect;
  }
}
