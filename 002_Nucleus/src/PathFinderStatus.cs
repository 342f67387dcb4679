namespace Nucleus
{
    public enum PathFinderStatus
    {
        /// <summary>
        /// Searching is 0, so a new or defaulted status reads as Searching.
        /// </summary>
        Searching,
        /// <summary>
        /// Object should use the path in 'Path' property.
        /// </summary>
        FoundPath,
        NoPath,
        Stopped
    }
}
