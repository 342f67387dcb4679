using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// The values of one localized property, keyed by culture name.
    /// </summary>
    public class LocalizedPropertyItem : Dictionary<string, string>
    {
    }
}
