/*
 * Blends this object's local position, rotation and scale between two presets using the
 * CanvasScaler's matchWidthOrHeight, where 0 gives MatchWidth and 1 gives MatchHeight. When
 * OnSafeAreaChanged runs, the blend is applied by a coroutine after a 0.1 second wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IPhoneXTransform : MonoBehaviour
{
    [System.Serializable]
    public struct PosRotScale
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;
    }

    public CanvasScaler CanvasScaler;
    public PosRotScale MatchWidth;
    public PosRotScale MatchHeight;

    // Use this for initialization
    private void Start()
    {

    }

    private void OnDestroy()
    {
    }

    private void OnSafeAreaChanged()
    {
        if (CanvasScaler == null)
        {
            return;
        }

        // The coroutine runs on AppManager.Instance, so it depends on that object staying active
        // rather than this one.
        AppManager.Instance.StartCoroutine(UpdateTransform());
    }

    private IEnumerator UpdateTransform()
    {
        yield return new WaitForSeconds(0.1f);

        // With matchWidthOrHeight 0.25, the position is 75% MatchWidth.Position plus 25%
        // MatchHeight.Position.
        transform.localPosition = Vector3.Lerp(MatchWidth.Position, MatchHeight.Position,
            CanvasScaler.matchWidthOrHeight);

        transform.localRotation = Quaternion.Lerp(Quaternion.Euler(MatchWidth.Rotation),
            Quaternion.Euler(MatchHeight.Rotation), CanvasScaler.matchWidthOrHeight);

        transform.localScale = Vector3.Lerp(MatchWidth.Scale, MatchHeight.Scale, CanvasScaler.matchWidthOrHeight);
    }
}
