/*
 * Hit-tests UI graphics like a GraphicRaycaster, but only those listed in TouchableRegistry, and
 * lets whole canvases ignore input according to a layer rank. All enabled instances share static
 * state: the list of enabled raycasters in enable order, the highest layer among them, and the
 * highest order number on that layer. OnEnable and OnDisable keep that state current, and each
 * Raycast call checks its own layer against it before doing any hit tests. Hits closer than any
 * blocking 3D or 2D collider are appended with the front-most graphic first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("College Football/UI/Touchable Raycaster")]
public class TouchableRaycaster : GraphicRaycaster
{
    /// <summary>
    /// Members are compared with &lt; and &gt;, so their declaration order is their rank: each
    /// later member outranks the earlier ones.
    /// </summary>
    public enum RaycastLayer
    {
        Default,
        HUDFrame,
        PopupWithHUDFrame,
        Fullscreen
    }

    /// <summary>
    /// Highest layer among enabled raycasters; Default when none are enabled.
    /// </summary>
    private static RaycastLayer s_topActiveLayer = RaycastLayer.Default;

    private static List<TouchableRaycaster> s_activeRaycasters = new List<TouchableRaycaster>();

    /// <summary>
    /// Highest m_order among enabled raycasters on s_topActiveLayer, so the most recently enabled
    /// one on that layer wins.
    /// </summary>
    private static int s_topOrder = 0;

    /// <summary>
    /// Scratch list reused by the static Raycast and emptied at its end.
    /// </summary>
    private static readonly List<Graphic> s_SortedGraphics = new List<Graphic>();

    private Canvas m_myCanvas = null;

    [SerializeField]
    private RaycastLayer m_raycastLayer;

    /// <summary>
    /// Enable sequence number, one more than the last list entry's, so newer raycasters get larger
    /// values.
    /// </summary>
    private int m_order = 0;

    private List<Graphic> m_RaycastResults = new List<Graphic>();

    /// <summary>
    /// Looks up the Canvas on this object on first use and caches it afterwards.
    /// </summary>
    private Canvas canvas
    {
        get
        {
            if(null != m_myCanvas)
            {
                return m_myCanvas;
            }

            m_myCanvas = this.GetComponent< Canvas >();
            return m_myCanvas;
        }
    }

    protected override void OnEnable()
    {
        m_order = s_activeRaycasters.Count == 0 ? 0 : s_activeRaycasters[ s_activeRaycasters.Count - 1 ].m_order + 1;
        s_activeRaycasters.Add( this );

        // Enabling a lower layer leaves the top layer unchanged.
        if( s_topActiveLayer < m_raycastLayer )
        {
            s_topActiveLayer = m_raycastLayer;
        }

        if( m_raycastLayer == s_topActiveLayer )
        {
            s_topOrder = m_order;
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        s_activeRaycasters.Remove( this );

        // Rebuilds the top layer and order from the remaining raycasters. For example, with
        // HUDFrame order 0 and Fullscreen orders 1 and 3 left, the result is Fullscreen with order
        // 3.
        s_topActiveLayer = RaycastLayer.Default;
        s_topOrder = 0;

        for( int i = 0; i < s_activeRaycasters.Count; ++ i )
        {
            var rc = s_activeRaycasters[ i ];

            if( s_topActiveLayer < rc.m_raycastLayer )
            {
                s_topActiveLayer = rc.m_raycastLayer;
                s_topOrder = rc.m_order;
            }

            if( s_topActiveLayer == rc.m_raycastLayer && s_topOrder < rc.m_order )
            {
                s_topOrder = rc.m_order;
            }
        }

        base.OnDisable();
    }

    public override void Raycast( PointerEventData eventData, List< RaycastResult > resultAppendList )
    {
        if( null == canvas )
        {
            return;
        }

        // Default input is cut only when the top layer is PopupWithHUDFrame or Fullscreen, and
        // HUDFrame input only under Fullscreen. Higher layers let only the top layer's
        // highest-order raycaster through.
        switch( m_raycastLayer )
        {
            case RaycastLayer.Default:
            {
                if( RaycastLayer.HUDFrame < s_topActiveLayer )
                {
                    return;
                }
                break;
            }

            case RaycastLayer.HUDFrame:
            {
                if( RaycastLayer.PopupWithHUDFrame < s_topActiveLayer )
                {
                    return;
                }
                break;
            }

            // All layers > raycastlayer need their content blocked
            default:
            {
                if( m_raycastLayer < s_topActiveLayer || m_order < s_topOrder )
                {
                    return;
                }
                break;
            }
        }

        Vector2 pos;
        // Without an event camera the pointer is turned into 0..1 screen fractions, e.g. x 540 on
        // a 1080 wide screen gives 0.5.
        if(eventCamera == null)
        {
            float w = Screen.width;
            float h = Screen.height;
            pos = new Vector2(eventData.position.x / w, eventData.position.y / h);
        }
        else
        {
            pos = eventCamera.ScreenToViewportPoint(eventData.position);
        }

        // Early out if blocked
        if(pos.x < 0f || pos.x > 1f || pos.y < 0f || pos.y > 1f)
            return;

        // Stays at float.MaxValue unless a blocking collider is hit; graphics at or beyond the hit
        // distance are dropped below.
        float hitDistance = float.MaxValue;

        Ray ray = new Ray();

        if (eventCamera != null)
            ray = eventCamera.ScreenPointToRay(eventData.position);

        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && blockingObjects != BlockingObjects.None)
        {
            float distanceToClipPlane = 100.0f;

            if (eventCamera != null)
                distanceToClipPlane = eventCamera.farClipPlane - eventCamera.nearClipPlane;

            if (blockingObjects == BlockingObjects.ThreeD || blockingObjects == BlockingObjects.All)
            {
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, distanceToClipPlane, m_BlockingMask))
                {
                    hitDistance = hit.distance;
                }
            }

            if (blockingObjects == BlockingObjects.TwoD || blockingObjects == BlockingObjects.All)
            {
                RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, distanceToClipPlane, m_BlockingMask);

                if (hit.collider != null)
                {
                    // fraction is the share of the ray's length travelled before the 2D hit, so it
                    // is scaled back to a world distance.
                    hitDistance = hit.fraction * distanceToClipPlane;
                }
            }
        }

        m_RaycastResults.Clear();
        Raycast(canvas, eventCamera, eventData.position, m_RaycastResults);

        int totalCount = m_RaycastResults.Count;
        for (var index = 0; index < totalCount; index++)
        {
            var go = m_RaycastResults[index].gameObject;
            bool appendGraphic = true;

            if (ignoreReversedGraphics)
            {
                if (eventCamera == null)
                {
                    // Graphics facing away from the view direction are skipped when
                    // ignoreReversedGraphics is set.
                    var dir = go.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(Vector3.forward, dir) > 0;
                }
                else
                {
                    var cameraFoward = eventCamera.transform.rotation * Vector3.forward;
                    var dir = go.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(cameraFoward, dir) > 0;
                }
            }

            if (appendGraphic)
            {
                float distance = 0;

                if (eventCamera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    distance = 0;
                }
                else
                {
                    Transform trans = go.transform;
                    Vector3 transForward = trans.forward;
                    // Distance along the ray to the graphic's plane, found by intersecting the ray
                    // with the plane through the graphic's position facing its forward axis.
                    distance = (Vector3.Dot(transForward, trans.position - ray.origin) / Vector3.Dot(transForward, ray.direction));

                    // Check to see if the go is behind the camera.
                    if (distance < 0)
                        continue;
                }

                if (distance >= hitDistance)
                {
                    continue;
                }

                var castResult = new RaycastResult
                {
                    gameObject = go,
                    module = this,
                    distance = distance,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = m_RaycastResults[index].depth,
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder
                };
                resultAppendList.Add(castResult);
            }
        }
    }

    static private void Raycast( Canvas canvas, Camera eventCamera, Vector2 pointerPosition, List< Graphic > results )
    {
        // Only registered touchables are tested, not every graphic on the canvas.
        IList< Touchable > foundGraphics = TouchableRegistry.Instance.Touchables;

        for( int i = 0; i < foundGraphics.Count; ++ i )
        {
            Graphic graphic = foundGraphics[ i ];

            // Skips graphics with depth -1, graphics with raycastTarget off, and graphics on
            // another canvas.
            if( graphic.depth == -1 || !graphic.raycastTarget || graphic.canvas != canvas )
            {
                continue;
            }

            if( !RectTransformUtility.RectangleContainsScreenPoint( graphic.rectTransform, pointerPosition, eventCamera ) )
            {
                continue;
            }

            if( graphic.Raycast( pointerPosition, eventCamera ) )
            {
                s_SortedGraphics.Add( graphic );
            }
        }

        // Sorts by depth from high to low, so the graphic drawn in front comes first.
        s_SortedGraphics.Sort( ( g1, g2 ) => g2.depth.CompareTo( g1.depth ) );

        for( int i = 0; i < s_SortedGraphics.Count; ++ i )
        {
            results.Add( s_SortedGraphics[ i ] );
        }

        s_SortedGraphics.Clear();
    }
}
