/*
 * Callback delegate that receives a PickingData value with its actor and axis.
 */
namespace Nucleus
{
    public delegate void SetPickingData(PickingData data);
}
