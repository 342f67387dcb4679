/*
 * Callback delegate that receives a UICollisionZone2D and returns nothing.
 */
namespace Nucleus
{
    public delegate void SetCollisionZone2D(UICollisionZone2D zone);
}
