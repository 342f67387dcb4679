/*
 * A response the player can pick under a dialogue text. Each new response gets a GUID as its ID
 * and Order 0. The parent text and the next text are stored as IDs and resolved on each read
 * through DialogueManager.Singleton.Dialogs. Text is stored through LocalizationHelper under the
 * key "Text". The remaining properties carry the action and quest IDs that the response is linked
 * to.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Futuron.Actor;
using Futuron.Quest;
using System.Xml.Serialization;

using Nucleus;

namespace Futuron.Quest.History
{
	[NSerialize]
    public class DialogueResponse : ILocalized, IFinishAction, IFinishQuest 
	{
        public DialogueResponse()
        {
            ID = System.Guid.NewGuid().ToString();
            LocalizedProperties = new LocalizedProperties();
            Order = 0;
        }
        #region Atributos
        public string ID { get; set; }
        public string ParentDialogTextID { get; set; }
        public DialogueText ParentDialogText
        {
            get
            {
                // Pairs every dialog with its text whose ID matches, keeps only dialogs that
                // contain that ID, and returns the single distinct text found. Returns null if no
                // dialog holds it; SingleOrDefault throws if more than one distinct match remains.
                return DialogueManager.Singleton.Dialogs.Values.Select(d => new { d = d, t = d.DialogueTextCollection.Values.SingleOrDefault(dt => dt.ID == this.ParentDialogTextID) })
                    .Where(a => (a.d.DialogueTextCollection.Values.Any(dt => dt.ID == this.ParentDialogTextID))).Select(a => a.t).Distinct().SingleOrDefault();
            }
        }
        public string Text 
        {
            get { return LocalizationHelper.GetValue(this, "Text"); }
            set { LocalizationHelper.SetValue(this, "Text", value); }
        }

        
        public string NextTextID { get; set; }
        public DialogueText NextText
        {
            get
            {
                
                if (!string.IsNullOrEmpty(this.NextTextID))
                {
                    // The next text is looked up only in the dialog that holds the parent text. An
                    // empty NextTextID, no such dialog, or an ID absent from it all give null.
                    var db = DialogueManager.Singleton.Dialogs.Values.Where(d => d.DialogueTextCollection.Values.Any(dt => dt.ID == this.ParentDialogTextID)).SingleOrDefault();
                    if (db != null && db.DialogueTextCollection.ContainsKey(this.NextTextID))
                        return db.DialogueTextCollection[this.NextTextID];
                }
                return null;
            } 
        }

	    public int Order { get; set; }
        public string PersonID { get; set; }
#endregion

        #region ILocalized Members


        public LocalizedProperties LocalizedProperties { get; set; }

        #endregion

        #region IFinishAction Members

        public string ActionID { get; set; }

        public void SetAction(QuestManager manager)
        {

        }

        public string FinishActionID { get; set; }

        public string QuestActiveID { get; set; }

        #endregion

        #region IFinishQuest Members

        public string FinishQuestID { get; set; }


        public bool IsFinish { get; set; }

        #endregion
    }

}
