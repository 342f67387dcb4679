/*
 * Quest handler that only passes its quest to QuestBankBase, whose Update concludes it once all
 * actions are done; StartMecanicTalk and EndMecanicTalk have empty bodies.
 */
using Futuron.Quest.History;
using Futuron.UI.Gameplay;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.UI;

namespace Futuron.Quest
{
    public class DistrustQuest : QuestBankBase
    {
        private bool endMecanicTalkEventStarted;

        public DistrustQuest(IQuest quest)
            : base(quest)
        {
        }

        public void StartMecanicTalk(Character mecanic)
        {
        }

        public void EndMecanicTalk(DialogBoxTextItem dialog)
        {
        }
    }
}
