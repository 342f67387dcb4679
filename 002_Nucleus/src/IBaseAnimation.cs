/*
 * Animation contract updated at an explicit frame or in loop mode, given a frame difference.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface IBaseAnimation
    {
        void Update(int frame, float frameDif);
        void UpdateLoop(float frameDif);

        bool Loop { get; set; }
        int StartFrame { get; set; }
        int AnimationEnd { get; }
    }
}
