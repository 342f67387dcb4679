/*
 * A single shared store of dialogues, persons and personage instances. It can also find a dialogue
 * text by its ID across all dialogues.
 */
using System.Collections.Generic;
using System.Linq;

namespace Futuron.Quest.History
{
    public class DialogueManager
    {
        #region Singleton
        /// <summary>
        /// The constructor is private, so this field holds the only instance.
        /// </summary>
        public static readonly DialogueManager Singleton = new DialogueManager();
        #endregion

        #region Properties
        public DialogueCollection Dialogs { get; set; }

        public DialogueText GetTextByID(string textId)
        {
            // SingleOrDefault throws if two dialogues hold the same text ID; if none does, the
            // method returns null.
            var dialog = Dialogs.Values.SingleOrDefault(t => t.DialogueTextCollection.ContainsKey(textId));
            if (dialog != null) return dialog.DialogueTextCollection[textId];
            return null;
        }

        public PersonCollection Persons { get; set; }

        public Dictionary<string, Personage> Instances { get; set; }
        #endregion

        #region Ctor
        private DialogueManager()
        {
            Dialogs = new DialogueCollection();
            Persons = new PersonCollection();
            Instances = new Dictionary<string, Personage>();
        }
        #endregion

        #region Methods
        public IDialogue AddDialog(IDialogue dialog)
        {
            // Dialogues are keyed by the string form of their ID. A duplicate is not stored, yet
            // the passed dialog is still returned.
            if (!Dialogs.ContainsKey(dialog.ID.ToString()))
                Dialogs.Add(dialog.ID.ToString(), dialog);

            return dialog;
        }

        public Person AddPerson(Person person)
        {
            Persons.Add(person);
            return person;
        }
        #endregion
    }
}
