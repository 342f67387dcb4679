/*
 * A serializable line of dialogue: its localized text and responses, its order, links to a next
 * text, an action to finish and quests, and once-only read flags.
 */
using Nucleus;
using System;
using System.Linq;

namespace Futuron.Quest.History
{
    [NSerialize]
    public class DialogueText : IFinishAction, IFinishQuest, ILocalized
    {
        #region Ctor
        public DialogueText()
        {
            ID = Guid.NewGuid().ToString();
            // ID is assigned first because the response collection is created with it.
            Responses = new DialogueResponseCollection(ID);
            LocalizedProperties = new LocalizedProperties();
        }
        #endregion

        #region Properties
        public DialogueResponseCollection Responses { get; set; }

        public string ID { get; set; }

        public string Text 
        { 
            get
            {
                // Once a once-only text has been read, it returns null instead of its localized
                // value.
                if (IsOnceOnly && HasAlreadyRead) return null;
                return LocalizationHelper.GetValue(this, "Text");
            }
            set
            {
                LocalizationHelper.SetValue(this, "Text", value);
            }
        }
        public int Order { get; set; }
        public string NextTextID { get; set; }
        public string FinishActionID { get; set; }

        /// <summary>
        /// Uses QuestManager.Singleton rather than the manager argument, and does nothing when
        /// FinishActionID is null.
        /// </summary>
        public void SetAction(QuestManager manager)
        {
            if (FinishActionID != null) QuestManager.Singleton.ActionConclued(FinishActionID);
        }
        #endregion

        #region ILocalized
        public LocalizedProperties LocalizedProperties { get; set; }
        #endregion

        #region IFinishQuest
        public string QuestActiveID { get; set; }
        public string FinishQuestID { get; set; }
        #endregion

        #region ONLY ONCE

        public bool IsOnceOnly { get; set; }

        public bool HasAlreadyRead { get; set; }

        public bool IsFinish { get; set; }

        public string ParentDialogueID { get; set; }

        /// <summary>
        /// Searches all dialogues on every access. It returns null when no dialogue has
        /// ParentDialogueID, and SingleOrDefault throws if several do.
        /// </summary>
        public IDialogue ParentDialogue { get { return  DialogueManager.Singleton.Dialogs.Values.SingleOrDefault(d => d.ID == ParentDialogueID); } }
        #endregion
    }
}
