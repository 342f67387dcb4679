using Microsoft.Xna.Framework;
using Futuron.Battle.Attributes;
using Futuron.Battle.Effects;

namespace Futuron
{
    /// <summary>
    /// Scope of what an AI actor perceives.
    /// </summary>
    public enum AIPerspectiveEnum { Global, Direction}
}
