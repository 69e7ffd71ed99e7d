using MelriLor.Core.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension methods that the screens call on GameObjects and components: show and hide them, and
/// set their text, string key, colour or sprite without caring which text component carries it.
/// </summary>
public static class UIExtensions
{
    #region Visibility

    public static void Show(this GameObject gameObject)
    {
        SetVisible(gameObject, true);
    }

    public static void Hide(this GameObject gameObject)
    {
        SetVisible(gameObject, false);
    }

    public static void SetVisible(this GameObject gameObject, bool visible)
    {
        if (gameObject != null && gameObject.activeSelf != visible)
        {
            gameObject.SetActive(visible);
        }
    }

    public static void Show(this Component component)
    {
        SetVisible(component, true);
    }

    public static void Hide(this Component component)
    {
        SetVisible(component, false);
    }

    public static void SetVisible(this Component component, bool visible)
    {
        if (component != null)
        {
            SetVisible(component.gameObject, visible);
        }
    }

    #endregion

    #region Text

    /// <summary>
    /// Shows the text as it is: on a Text (or SmartText) it is the text; on a LocaliseText it replaces
    /// the localised text; an InputField takes it as its input.
    /// </summary>
    public static void SetText(this GameObject gameObject, string text)
    {
        if (gameObject == null)
        {
            return;
        }

        LocaliseText localiser = gameObject.GetComponent<LocaliseText>();
        if (localiser != null)
        {
            localiser.OverrideText = text;
            return;
        }

        Text label = gameObject.GetComponent<Text>();
        if (label != null)
        {
            label.text = text;
            return;
        }

        InputField field = gameObject.GetComponent<InputField>();
        if (field != null)
        {
            field.text = text;
        }
    }

    public static void SetText(this Component component, string text)
    {
        if (component == null)
        {
            return;
        }

        Text label = component as Text;
        if (label != null)
        {
            LocaliseText localiserOnLabel = label.GetComponent<LocaliseText>();
            if (localiserOnLabel != null)
            {
                localiserOnLabel.OverrideText = text;
            }
            else
            {
                label.text = text;
            }
            return;
        }

        LocaliseText localiser = component as LocaliseText;
        if (localiser != null)
        {
            localiser.OverrideText = text;
            return;
        }

        InputField field = component as InputField;
        if (field != null)
        {
            field.text = text;
            return;
        }

        SetText(component.gameObject, text);
    }

    /// <summary>
    /// Shows the text of a string key in the current language, and follows language changes.
    /// </summary>
    public static void SetKey(this GameObject gameObject, string key)
    {
        if (gameObject == null)
        {
            return;
        }

        if (gameObject.GetComponent<Text>() == null && gameObject.GetComponent<LocaliseText>() == null)
        {
            return;
        }

        gameObject.GetOrAddComponent<LocaliseText>().SetKey(key);
    }

    public static void SetKey(this Component component, string key)
    {
        if (component == null)
        {
            return;
        }

        LocaliseText localiser = component as LocaliseText;
        if (localiser != null)
        {
            localiser.SetKey(key);
            return;
        }

        SetKey(component.gameObject, key);
    }

    #endregion

    #region Input

    /// <summary>Lets the button take taps again.</summary>
    public static void EnableInput(this Button button)
    {
        SetInputEnabled(button, true);
    }

    /// <summary>Stops the button taking taps.</summary>
    public static void DisableInput(this Button button)
    {
        SetInputEnabled(button, false);
    }

    public static void SetInputEnabled(this Button button, bool enabled)
    {
        if (button != null)
        {
            button.interactable = enabled;
        }
    }

    #endregion

    #region Layout

    /// <summary>The size that the RectTransform takes on the screen, in pixels.</summary>
    public static Vector2 GetPixelSize(this RectTransform rectTransform)
    {
        return CFUtilities.GetPixelSize(rectTransform);
    }

    #endregion

    #region Graphics

    public static void SetColor(this Graphic graphic, Color color)
    {
        if (graphic != null)
        {
            graphic.color = color;
        }
    }

    public static void SetSprite(this Image image, Sprite sprite)
    {
        if (image != null)
        {
            image.sprite = sprite;
        }
    }

    #endregion
}
