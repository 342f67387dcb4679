/*
 * Contract for a visual script element that holds a list of IVisualScriptValue objects.
 */
using System.Collections.Generic;

namespace Nucleus
{
    public interface IVisualScriptObjectReceiver
    {
        List<IVisualScriptValue> Objects { get; }
    }
}
