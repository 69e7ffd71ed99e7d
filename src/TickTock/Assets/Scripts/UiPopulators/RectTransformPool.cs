using UnityEngine;

public class RectTransformPool : UIObjectPool<RectTransform> {}
