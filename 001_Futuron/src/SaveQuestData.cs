/*
 * Holds the quests to be saved, as a list marked NSerialize.
 */
using System.Collections.Generic;
using Nucleus;
using Futuron.Quest;
using Futuron.Quest.History;
using Microsoft.Xna.Framework;

namespace Futuron
{
    public class SaveQuestData
    {
        public SaveQuestData()
        {
            // The list starts empty rather than null.
            this.Quests = new List<IQuest>();
        }

        [NSerialize]
        public List<IQuest> Quests { get; set; }
    }
}
