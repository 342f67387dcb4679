/*
 * Serializable dialogue record that links a speaker and quests or actions only through ID strings.
 * Each instance gets a fresh GUID as its ID and a DialogueTextCollection created with this
 * dialogue as its owner.
 */
using System;
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron.Quest.History
{
    [NSerialize()]
    public class Dialogue : IDialogue,
        IParentsQuestAndAction, IParentActivatedQuest, IParentActivatedAction,
        IParentConcluedQuest, IParentConcluedAction, IQuestVinculated, IQuestActive,
        IFinishAction, IFinishQuest, ILocalized
    {
        private string id;

        public Dialogue(string personID)
        {
            this.id = Guid.NewGuid().ToString();
            this.PersonID = personID;

            DialogueTextCollection = new DialogueTextCollection(this);
        }

        /// <summary>
        /// Chains to the main constructor with an empty PersonID, so it still gets a GUID and a
        /// text collection.
        /// </summary>
        public Dialogue()
            : this(string.Empty)
        {

        }


        /// <summary>
        /// The setter can replace the generated GUID.
        /// </summary>
        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string PersonID { get; set; }

        /// <summary>
        /// The title is held in no field; it is read and written under the key Title through
        /// LocalizationHelper for this object.
        /// </summary>
        public string Title
        {
            get
            {
                return LocalizationHelper.GetValue(this, "Title");
            }
            set
            {
                LocalizationHelper.SetValue(this, "Title", value);
            }
        }

        public DialogueTextCollection DialogueTextCollection { get; set; }
        public string ParentDialogueID { get; set; }
        public string ParentConcluedQuestID { get; set; }
        public LocalizedProperties LocalizedProperties { get; set; }
        public string ParentActivatedQuestID { get; set; }
        public string ParentActivatedActionID { get; set; }
        public string ParentConcluedActionID { get; set; }
        public string QuestActiveID { get; set; }
        public string FinishActionID { get; set; }
        public string FinishQuestID { get; set; }
        public bool IsFinish { get; set; }
    }
}
