/*
 * Lists the ad provider choices, Microsoft or None, which an application can select.
 */
namespace Nucleus.Advertising
{
    public enum AdProvider
    {
        Microsoft,
        None
    }
}
