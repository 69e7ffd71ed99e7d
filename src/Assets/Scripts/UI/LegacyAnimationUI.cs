using UnityEngine;
using UnityEngine.UI;

// Script to let you use the legacy Animation system to animate UI elements.

// To use it, add it to the same object as your Animation component (so the Animation component appears in the inspector).
// You should also put this script on all child objects of the object with the Animation component, and keep it in mind
// when adding new children - it works with layering set up as animated modules, because all child graphic components
// that aren't animated with the animation will use their "native" values because of the OverrideAll layer blending mode
[RequireComponent(typeof(Graphic))]
public class LegacyAnimationUI : MonoBehaviour
{
    // This is the magic that allows us to animate UI things through legacy animation.
    // Since legacy Animation actually animates objects directly via script, we are able to animate the values these
    // properties usually set as internal, protected set and use them as normal.
    private Graphic Graphic { get; set; }

    private Text Text { get; set; }

    private Image Image { get; set; }

    private RawImage RawImage { get; set; }

    // Check this object is under a legacy Animation component - exit if it isn't (no point running the component then)
    private void Awake()
    {
        if (GetComponentInParent<Animation>())
        {
            Graphic = GetComponent<Graphic>();
            Text = Graphic as Text;
            Image = Graphic as Image;
            RawImage = Graphic as RawImage;
        }
    }

    // Late update is called after the Animation component has changed this object - we then detect values that were
    // likely changed and do the needful internally to ensure they're applied, flagging dirty where needed
    // If these values are -not- changed, the fact we flag dirty means they are maintained in a layered animation and
    // not accidentally applied to the entire object
    private void LateUpdate()
    {
        bool materialDirty = false;
        bool verticesDirty = false;
        if(Graphic != null)
        {
            CheckGraphicProperties(ref materialDirty, ref verticesDirty);

            if(Text != null)
            {
                CheckTextProperties(ref materialDirty, ref verticesDirty);
            }
            else if(Image != null)
            {
                CheckImageProperties(ref materialDirty, ref verticesDirty);
            }
            else if(RawImage != null)
            {
                CheckRawImageProperties(ref materialDirty, ref verticesDirty);
            }

            if(materialDirty)
            {
                Graphic.SetMaterialDirty();
            }

            if(verticesDirty)
            {
                Graphic.SetVerticesDirty();
            }
        }
    }

    // This is more awkward than I'd like - but it works - we essentially need to store a local copy of the internal
    // properties we're worried about, so we can detect when legacy animation changes them externally

    // Detect color changes on the base UI Graphic
    private void CheckGraphicProperties(ref bool materialDirty, ref bool verticesDirty)
    {
        if(Graphic.color != m_colour)
        {
            m_colour = Graphic.color;
            verticesDirty = true;
        }
    }

    // Overwrite and detect text changes - none applicable to legacy animation
    private void CheckTextProperties(ref bool materialDirty, ref bool verticesDirty)
    {
    }

    // Detect fill amount changes on image
    private void CheckImageProperties(ref bool materialDirty, ref bool verticesDirty)
    {
        if(Image.fillAmount != m_fillAmount)
        {
            m_fillAmount = Image.fillAmount;
            verticesDirty = true;
        }
    }

    // Detect UV rect changes on rawimage
    private void CheckRawImageProperties(ref bool materialDirty, ref bool verticesDirty)
    {
        if(RawImage.uvRect != m_uvrect)
        {
            m_uvrect = RawImage.uvRect;
            verticesDirty = true;
        }
    }

    // Store as class members so changes can be detected between frames
    private Color m_colour = new Color();

    private float m_fillAmount = 0.0f;

    private Rect m_uvrect = new Rect();
}
