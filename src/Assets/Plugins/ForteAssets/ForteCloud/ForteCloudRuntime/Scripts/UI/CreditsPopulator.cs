/*
 * Builds a scrolling credits list at start and then scrolls it automatically. Start clears the
 * ScrollRect's content, then adds, in order, a viewport-high spacer, the intro entry, a version
 * entry, one prefab per line of CreditsData.Credits and a copy of the spacer. Update then moves
 * the scroll position down by a fixed step each frame and wraps back to the top.
 */
#region

using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

#endregion

[RequireComponent(typeof(ScrollRect))]
public class CreditsPopulator : MonoBehaviour
{
    public CreditsData CreditsData;
    public float AutoScrollSpeed;

    private ScrollRect m_scrollRect;

    // Use this for initialization
    private void Start()
    {
        m_scrollRect = GetComponent<ScrollRect>();
        RectTransform content = m_scrollRect.content;

        LayoutGroup layoutGroup = content.GetComponent<LayoutGroup>();
        // The layout group stays off while entries are added and is turned back on after the last
        // one, so the layout is rebuilt once with every child in place.
        layoutGroup.enabled = false;

        if (content.childCount > 0)
        {
            // Destroy all the children
            for (int i = content.childCount - 1; i >= 0; i--)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }

        // process the text and put it into the panel
        string[] lines = CreditsData.Credits.Split('\n');

        // Add a space that we can use for padding
        GameObject spaceObject = new GameObject();
        spaceObject.name = "Space";
        spaceObject.AddComponent<RectTransform>();
        LayoutElement spaceLayout = spaceObject.AddComponent<LayoutElement>();
        Vector2 pixelSize = CFUtilities.GetPixelSize(m_scrollRect.viewport);
        // The spacer is as tall as the y of the viewport size from GetPixelSize, so the first and
        // last entries can scroll fully into and out of view.
        spaceLayout.preferredHeight = pixelSize.y;
        spaceObject.transform.SetParent(content, false);

        GameObject introObject = Instantiate(CreditsData.IntroEntry);
        introObject.transform.SetParent(content, false);

        GameObject versionObject = Instantiate(CreditsData.VersionEntry);
        versionObject.transform.SetParent(content, false);
        Text versionObjectText = versionObject.GetComponentInChildren<Text>();
        // Produces "v", then AppVersion, then BuildNumber in parentheses.
        versionObjectText.text = "v" + Parameters.AppVersion + " (" + Parameters.BuildNumber + ")";

        for (int i = 0; i < lines.Length; i++)
        {
            if (string.IsNullOrEmpty(lines[i]))
            {
                GameObject seperatorObject = Instantiate(CreditsData.SeperatorEntry);
                seperatorObject.transform.SetParent(content, false);
            }
            else if (lines[i].Contains("[title]"))
            {
                // Drops the first seven characters, the length of "[title]", so the marker is
                // expected at the very start of the line; "[title]Design" shows "Design".
                string titleString = lines[i].Substring(7);
                GameObject titleEntryObject = Instantiate(CreditsData.TitleEntry);
                titleEntryObject.transform.SetParent(content, false);
                Text titleText = titleEntryObject.GetComponentInChildren<Text>();
                titleText.text = titleString;
            }
            else
            {
                GameObject nameEntryObject = Instantiate(CreditsData.NameEntry);
                nameEntryObject.transform.SetParent(content, false);
                Text nameText = nameEntryObject.GetComponentInChildren<Text>();
                nameText.text = lines[i];
            }
        }

        // Cloned from the first spacer, so it has the same preferred height.
        GameObject anotherSpaceObject = Instantiate(spaceObject);
        anotherSpaceObject.transform.SetParent(content, false);

        layoutGroup.enabled = true;

        // In a ScrollRect 1 is the top and 0 the bottom, so scrolling starts near the top.
        m_scrollRect.verticalNormalizedPosition = 0.85f;
    }

    private void Update()
    {
        // The step is per frame and not scaled by Time.deltaTime, so the scroll rate follows the
        // frame rate; it is a fraction of the whole scrollable range.
        m_scrollRect.verticalNormalizedPosition -= AutoScrollSpeed;

        if (m_scrollRect.verticalNormalizedPosition < 0)
        {
            // Past the bottom the position jumps back to 1, the top, and the credits loop.
            m_scrollRect.verticalNormalizedPosition = 1;
        }
    }
}
