namespace Nucleus
{
    /// <summary>
    /// The engine's network manager. Core holds one when a game sets it.
    /// </summary>
    public interface INetworkManager
    {
    }
}
