namespace Nucleus
{
    /// <summary>
    /// Has the type of the node for AI control automation.
    /// <para>Free means that no collision are made in that node is has maximum walking velocity allowed.</para>
    /// <para>Wall means that the AI treats that node as something unwalkable.</para>
    /// <para>Track actor moves slower over this node.</para>
    /// <para>TrackCheckin means that the actor must be at the center of the node to move to next. Can use for tricks.</para>
    /// </summary>
    public enum NodeTypeEnum
    {
        Free = 0, //this is not used but it's required for XmlSerializer
        /// <summary>
        /// Explicit, spaced values 60, 80 and 100; keep them fixed, because casts to int see these
        /// numbers.
        /// </summary>
        Wall = 60,
        Track = 80,
        TrackCheckin = 100
    }
}
