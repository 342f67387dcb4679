/*
 * Callback delegate with no parameters and no return value, used for plain notifications.
 */
namespace Nucleus
{
    public delegate void SetVoid();
}
