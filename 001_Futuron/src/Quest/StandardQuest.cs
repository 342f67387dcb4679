/*
 * Serializable quest built on QuestBase; one constructor also sets an explicit ID, while the
 * others leave ID to the base.
 */
using Microsoft.Xna.Framework;
using Nucleus;

namespace Futuron.Quest
{
    [NSerialize()]
    public class StandardQuest : QuestBase
    {
        public StandardQuest(string id, string title) : base(title)
        {
            ID = id;
        }

        public StandardQuest(string title) : base(title)
        {

        }

        public StandardQuest()
        {

        }
    }
}
