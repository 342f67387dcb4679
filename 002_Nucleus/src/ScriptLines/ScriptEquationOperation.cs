#region File Description
//-----------------------------------------------------------------------------
// ScriptEquationOperation
//-----------------------------------------------------------------------------
#endregion
namespace Nucleus.ScriptLines
{
    /// <summary>
    /// Equation Operation
    /// </summary>
    public enum ScriptEquationOperation
    {
        /// <summary>
        /// Do nothing
        /// </summary>
        None,
        /// <summary>
        /// Equals
        /// </summary>
        Equals,
        /// <summary>
        /// Greater Than
        /// </summary>
        GreaterThan,
        /// <summary>
        /// Minor Than
        /// </summary>
        MinorThan,
        /// <summary>
        /// Greater / Equal Than
        /// </summary>
        GreaterEqualThan,
        /// <summary>
        /// Minor / Equal Than
        /// </summary>
        MinorEqualThan,
        /// <summary>
        /// Add
        /// </summary>
        Plus,
        /// <summary>
        /// Subtract
        /// </summary>
        Minus,
        /// <summary>
        /// Divide
        /// </summary>
        Divide,
        /// <summary>
        /// Multiply
        /// </summary>
        Multiply
    }
}
