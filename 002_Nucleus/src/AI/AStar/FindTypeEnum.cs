/*
 * Enumerates the two path search modes, Orthogonal and Diagonal, with explicit integer values 4
 * and 8.
 */
namespace Nucleus.AI.AStar
{
    public enum FindTypeEnum
    {
        Orthogonal = 4,
        Diagonal = 8
    }
}
