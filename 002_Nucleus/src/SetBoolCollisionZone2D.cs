/*
 * Callback delegate that receives a UICollisionZone2D and a bool flag named inside.
 */
namespace Nucleus
{
    public delegate void SetBoolCollisionZone2D(UICollisionZone2D zone, bool inside);
}
