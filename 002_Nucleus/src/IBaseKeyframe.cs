/*
 * A keyframe exposes only the integer frame it belongs to.
 */
namespace Nucleus
{
    public interface IBaseKeyframe
    {
        int Frame
        {
            get;
            set;
        }
    }
}
