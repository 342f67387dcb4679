namespace Nucleus.Physics3D
{
    /// <summary>
    /// How the sphere is intersecting a rectangle.
    /// </summary>
    public enum OCTreeIntersectionType
    {
        /// <summary>
        /// None is 0, so a default value means no intersection.
        /// </summary>
        None,
        Inside,
        Edge,
        Point
    }
}
