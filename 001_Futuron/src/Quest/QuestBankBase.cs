/*
 * Base for per-quest scripts. It holds the quest, and on each Update it marks the quest concluded
 * and drops it from QuestBankManager.ActiveQuests once no action remains unconcluded, which holds
 * at once for a quest with no actions.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Physics3D;

namespace Futuron.Quest
{
    public abstract class QuestBankBase
    {
        protected IQuest quest;

        public QuestBankBase(IQuest quest)
        {
            this.quest = quest;
        }

        public virtual void Update()
        {
            if (!quest.Actions.Any(a => !a.Value.Conclued))
            {
                QuestBankManager.ActiveQuests.Remove(this.quest.ID);
                quest.Conclued = true;
            }
        }
    }
}
