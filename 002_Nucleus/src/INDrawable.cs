/*
 * Contract for any object that renders itself through a parameterless Draw call.
 */
namespace Nucleus
{
    public interface INDrawable
    {
        void Draw();
    }
}
