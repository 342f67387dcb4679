/*
 * Contract for a timed 3D effect: settable current time, Death flag, IniPos and EndPos, a size
 * range and a duration, plus read-only current position, current size and Amount.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    public interface IEffect3D
    {
        float CurrentTime { get; set; }
        bool Death { get; set; }
        Vector3 IniPos { get; set; }
        Vector3 EndPos { get; set; }
        float MaxSize { get; set; }
        float MinSize { get; set; }
        float Duration { get; set; }

        Vector3 CurrentPosition { get; }
        float CurrentSize { get; }
        float Amount { get; }
    }
}
