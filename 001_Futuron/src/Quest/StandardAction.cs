/*
 * Concrete serializable quest action that adds nothing to ActionBase.
 */
using Nucleus;

namespace Futuron.Quest
{
    [NSerialize]
    public class StandardAction : ActionBase
    {
        public StandardAction(string name, IQuest quest) : base(name, quest) { }
        public StandardAction()
        { }
    }
}
