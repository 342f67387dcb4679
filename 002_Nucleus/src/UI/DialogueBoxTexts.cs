/*
 * Stores dialogue texts keyed by each text's own ID; AddNewText records which dialogue a text
 * belongs to before storing it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;

namespace Nucleus.UI
{
    /// <summary>
    /// A dictionary with string as Key and DialogueBoxText as Value.
    /// </summary>
    [NSerialize]
    public class DialogueBoxTexts : Dictionary<string, DialogueBoxText>
    {
        public void AddNewText(string dialogueId, DialogueBoxText dialogueText)
        {
            // The parent ID is set before Add, so a duplicate text ID makes Add throw after the
            // text is already stamped, leaving it stamped but not stored.
            dialogueText.ParentDialogueID = dialogueId;
            this.Add(dialogueText.ID, dialogueText);
        }
    }
}
