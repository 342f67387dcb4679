/*
 * Three display styles: plain text, graphic, or bar graphic.
 */
namespace Nucleus
{
    public enum DebugDataVisualization
    {
        PlainText,
        Graphic,
        BarGraphic

    }
}
