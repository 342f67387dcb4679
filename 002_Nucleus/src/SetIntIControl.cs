/*
 * Callback delegate that receives an int and an IControl, returning nothing.
 */
namespace Nucleus
{
    public delegate void SetIntIControl(int i, IControl control);
}
