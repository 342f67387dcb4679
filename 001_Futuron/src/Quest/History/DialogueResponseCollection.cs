/*
 * A dictionary of dialogue responses keyed by response ID. Every response added through Add or
 * AddRange is stamped with the dialogue text ID given to the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using System;
using System.Collections.Generic;

namespace Futuron.Quest.History
{
    [NSerialize]
    public class DialogueResponseCollection : Dictionary<String, DialogueResponse>
    {
        string dialogueTextId;

        public DialogueResponseCollection(string dialogueTextId)
        {
            this.dialogueTextId = dialogueTextId;
        }

        public void Add(DialogueResponse  response)
        {
            response.ParentDialogTextID = dialogueTextId;
            // This resolves to the base Dictionary.Add, so a duplicate response ID throws.
            this.Add(response.ID, response);
        }

        /// <summary>
        /// The source responses themselves are re-stamped with this collection's dialogue text ID.
        /// </summary>
        public void AddRange(DialogueResponseCollection responses)
        {
            foreach (var response in responses.Values)
                this.Add(response);
        }
    }
}
