namespace Nucleus
{
    /// <summary>
    /// Simple math operation to check on a condition between two values.
    /// </summary>
    public enum MathOperation
    {
        /// <summary>
        /// None is last, so default(MathOperation) is Addition, not None.
        /// </summary>
        Addition,
        Subtraction,
        Multiplication,
        Division,
        /// <summary>
        /// Just checks the second object against the first.
        /// </summary>
        None
    }
}
