/*
 * Callback delegate that receives a single IActor and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetIActor(IActor value);
}
