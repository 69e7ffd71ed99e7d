/// <summary>
/// Where a live event shows its theme: nowhere, on the tournament's title (colours and bonus),
/// or as the theme of the live event popup (colours, images and tabs).
/// </summary>
public enum LiveEventPlacement
{
    NONE,
    TOURNAMENT_TITLE,
    THEME,
}
