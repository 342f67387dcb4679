/*
 * Menu animation applied per control, separately for selected and unselected controls.
 */
namespace Nucleus
{
    public interface IMenuAnimation
    {
        void UpdateSelected(IControl con);
        void UpdateNotSelected(IControl con);
    }
}
