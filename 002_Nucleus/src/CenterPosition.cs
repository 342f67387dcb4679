/*
 * Eleven placement values, starting with None; NTextBox passes Right to NScrollBar.
 */
namespace Nucleus
{
    public enum CenterPosition
    {
        None,
        Right,
        TopRight,
        BottomRight,
        Left,
        TopLeft,
        BottomLeft,
        Top,
        Bottom,
        Center,
        HorizontalCenter
    }
}
