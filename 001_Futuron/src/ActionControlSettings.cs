/*
 * Answers questions about a character's current movement and actions by checking which flags are
 * in its action collection. Each property scans the collection again when it is read, so the
 * answers always follow the collection's present contents. Combined answers such as idle or
 * run-armed are built from the single-flag checks.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nucleus;

namespace Futuron
{
    public class ActionControlSettings
    {
        public ActionControlSettings()
        {
            ActionCollection = new ActionControlCollection();
        }

        public ActionControlCollection ActionCollection { get; set; }

        /// <summary>
        /// Start swaps in a new, empty collection instead of clearing the old one, so code that
        /// still holds the old collection keeps its contents.
        /// </summary>
        public void Start()
        {
            ActionCollection = new ActionControlCollection();
        }

        public bool PressJump => ActionCollection.Any(a => a == ActionControlEnum.Jump);

        /// <summary>
        /// Only Run and Walk count as movement here, so a collection holding just Armed, Jump or a
        /// direction still reads as idle.
        /// </summary>
        public bool IsIdle => !IsRun && !IsWalk;

        public bool IsRun => ActionCollection.Any(a => a == ActionControlEnum.Run);

        public bool IsArmed => ActionCollection.Any(a => a == ActionControlEnum.Armed);

        public bool IsRunArmed => IsRun && IsArmed;

        public bool IsWalk => ActionCollection.Any(a => a == ActionControlEnum.Walk);

        public bool IsLeft => ActionCollection.Any(a => a == ActionControlEnum.Left);

        public bool IsForward => ActionCollection.Any(a => a == ActionControlEnum.Forward);

        public bool IsRight => ActionCollection.Any(a => a == ActionControlEnum.Right);

        public bool IsBackward => ActionCollection.Any(a => a == ActionControlEnum.Backward);

        public bool PressAttack => ActionCollection.Any(a => a == ActionControlEnum.Attack);

        public bool PressDirectional => ActionCollection.Any(a => a == ActionControlEnum.Directional);

        public bool PressSpecial1 => ActionCollection.Any(a => a == ActionControlEnum.Special1);

        public bool PressSpecial2 => ActionCollection.Any(a => a == ActionControlEnum.Special2);
    }
}
