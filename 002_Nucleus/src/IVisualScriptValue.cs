/*
 * Contract for a visual script element that carries a single readable and writable object Value.
 */
namespace Nucleus
{
    public interface IVisualScriptValue
    {
        object Value { get; set; }
    }
}
