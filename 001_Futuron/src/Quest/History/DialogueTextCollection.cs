/*
 * A dictionary of dialogue texts keyed by each text's ID, which can bind its texts to a parent
 * dialogue.
 */
using System.Collections.Generic;
using Nucleus;

namespace Futuron.Quest.History
{
    [NSerialize]
    public class DialogueTextCollection : Dictionary<string, DialogueText>
    {
        public IDialogue Dialogue { get; set; }

        public DialogueText Add(DialogueText dialogueText)
        {

            // If the text names a parent that DialogueManager knows, that dialogue becomes this
            // collection's Dialogue for this add and all later ones.
            if (!string.IsNullOrEmpty(dialogueText.ParentDialogueID) && DialogueManager.Singleton.Dialogs.ContainsKey(dialogueText.ParentDialogueID))
            {
                Dialogue = DialogueManager.Singleton.Dialogs[dialogueText.ParentDialogueID];
            }
                
            //if dialogueText already have a parent, override
            if (Dialogue != null)
            {
                dialogueText.ParentDialogueID = Dialogue.ID;
            }
            // Dictionary.Add throws an ArgumentException if the ID is already present.
            base.Add(dialogueText.ID, dialogueText);
            return dialogueText;
        }

        public DialogueTextCollection(Dialogue dialogue) : base()
        {
            Dialogue = dialogue;
        }

        public DialogueTextCollection() : base()
        {

        }
    }
}
