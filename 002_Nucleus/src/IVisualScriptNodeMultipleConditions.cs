using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// Interface for condition control with multiple output.
    /// </summary>
    public interface IVisualScriptNodeMultipleConditions
    {
        /// <summary>
        /// Output port and its respective conditions.
        /// </summary>
        Dictionary<string, List<VisualScriptNode_Condition>> AdditionalConditions { get; set; }
    }
}
