namespace Nucleus.ScriptLines
{
    /// <summary>
    /// One operand of a ScriptEquation and the operator that follows it (None on the last one).
    /// </summary>
    public class ScriptEquationFactor
    {
        /// <summary>
        /// The operand: a literal (no name), a global, or a parameter.
        /// </summary>
        public ScriptVariable Variable { get; set; }

        /// <summary>
        /// The operator applied between this operand and the next.
        /// </summary>
        public ScriptEquationOperation Operation { get; set; }
    }
}
