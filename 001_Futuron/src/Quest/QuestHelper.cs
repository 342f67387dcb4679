/*
 * Applies the quest side effects of dialogue choices and picks which texts a person offers. Text
 * and response handlers may finish a quest, conclude a quest action or start a quest. They then
 * return the next responses or text, or an empty result that ends the dialogue. CurrentDialogue
 * goes through a person's dialogues, gates them on the player's quest and action states, and fires
 * each dialogue's own start and finish hooks. The map's quest points are refreshed after dialogue
 * ends, after text collection and after every quest start or finish. All paths that change quests
 * need Player.Current to be set.
 */
using System.Collections.Generic;
using System.Linq;
using Futuron.Quest.History;
using Nucleus;
using Nucleus.UI.Controls;

namespace Futuron.Quest
{
    public static class QuestHelper
    {
        /// <summary>
        /// A finished or null text, or no current player, skips every side effect and returns an
        /// empty collection. Otherwise the steps run as finish quest, then conclude action, then
        /// start quest, and the text's responses are returned.
        /// </summary>
        public static DialogueResponseCollection CheckTextOptions(DialogueText selectedText)
        {
            if (selectedText != null && !selectedText.IsFinish)
            {
                if (Player.Current != null)
                {
                    if (!string.IsNullOrEmpty(selectedText.FinishQuestID))
                    {
                        if (Player.Current.Quests.ContainsKey(selectedText.FinishQuestID))
                        {
                            Player.Current.Quests[selectedText.FinishQuestID].Conclued = true;
                            Player.Current.Quests[selectedText.FinishQuestID].IsActive = false;
                        }
                    }

                    if (!string.IsNullOrEmpty(selectedText.FinishActionID))
                    {
                        // Each player quest is paired with its action matching FinishActionID, if
                        // any, and quests without one are filtered out. Distinct merges repeats of
                        // the same action. SingleOrDefault returns null when nothing matches and
                        // throws when more than one distinct action remains, or when one quest
                        // holds two matches.
                        var finishAction = Player.Current.Quests.Values
                            .Select(q => new { q, a = q.Actions.Values.SingleOrDefault(a => a.ID == selectedText.FinishActionID) })
                            .Where(a => a.q.Actions.Any(aa => aa.Value.ID == selectedText.FinishActionID))
                            .Select(a => a.a)
                            .Distinct()
                            .SingleOrDefault();

                        if (finishAction != null && Player.Current.Quests.ContainsKey(finishAction.Quest.ID))
                        {
                            Player.Current.Quests.ActionCollection[finishAction.ID].Conclued = true;
                        }
                    }

                    if (!string.IsNullOrEmpty(selectedText.QuestActiveID))
                    {
                        // A quest starts only if QuestManager knows it and the player does not
                        // have it yet, so a quest is never restarted from here.
                        if (QuestManager.Singleton.Quests.ContainsKey(selectedText.QuestActiveID) &&
                            !Player.Current.Quests.ContainsKey(selectedText.QuestActiveID))
                        {
                            var quest = QuestManager.Singleton.Quests[selectedText.QuestActiveID];
                            StartQuest(quest);
                        }
                    }

                    return selectedText.Responses;
                }
            }

            //Finish dialogs
            QuestManager.UpdateQuestsPointInMap(true);

            // A null selectedText reaches this line and yields a collection without an ID.
            return new DialogueResponseCollection(selectedText != null ? selectedText.ID : null);
        }

        /// <summary>
        /// Unlike CheckTextOptions, this starts the quest before it concludes the action. It
        /// returns NextText unless the response finishes the dialogue. A null return, whether from
        /// a finished response, a null response or no player, marks the end of the conversation.
        /// </summary>
        public static DialogueText CheckReponseOptions(IActorPersonMap actor, DialogueResponse selectedResponse)
        {
            if (selectedResponse != null)
            {
                if (Player.Current != null)
                {
                    if (!string.IsNullOrEmpty(selectedResponse.FinishQuestID))
                    {
                        //Conclue another quest
                        if (Player.Current.Quests.ContainsKey(selectedResponse.FinishQuestID))
                        {
                            Player.Current.Quests[selectedResponse.FinishQuestID].Conclued = true;
                            Player.Current.Quests[selectedResponse.FinishQuestID].IsActive = false;
                        }
                    }

                    if (!string.IsNullOrEmpty(selectedResponse.QuestActiveID))
                    {
                        if (QuestManager.Singleton.Quests.ContainsKey(selectedResponse.QuestActiveID) &&
                            !Player.Current.Quests.ContainsKey(selectedResponse.QuestActiveID))
                        {
                            var quest = QuestManager.Singleton.Quests[selectedResponse.QuestActiveID];
                            StartQuest(quest);
                        }
                    }

                    if (!string.IsNullOrEmpty(selectedResponse.FinishActionID))
                    {
                        //Conclue another dialog

                        var finishAction = Player.Current.Quests.Values
                            .Select(q => new { q, a = q.Actions.SingleOrDefault(a => a.Value.ID == selectedResponse.FinishActionID) })
                            .Where(a => a.q.Actions.Any(aa => aa.Value.ID == selectedResponse.FinishActionID))
                            .Select(a => a.a)
                            .Distinct()
                            .SingleOrDefault();

                        if (finishAction.Value != null && Player.Current.Quests.ContainsKey(finishAction.Value.Quest.ID))
                        {
                            Player.Current.Quests.ActionCollection[finishAction.Value.ID].Conclued = true;
                        }
                    }

                    if (!selectedResponse.IsFinish)
                    {
                        return selectedResponse.NextText;
                    }
                }
            }

            //Finish dialogs
            QuestManager.UpdateQuestsPointInMap(true);

            return null;
        }

        public static DialogueTextCollection CurrentDialogue(IPerson person)
        {
            var currentTexts = new DialogueTextCollection();
            var person_id = person.ID;
            // A person with no ID, or no current player, gets an empty collection, though the map
            // is still refreshed.
            if (Player.Current != null && !string.IsNullOrEmpty(person_id))
            {
                IEnumerable<IDialogue> personDlgs =
                    DialogueManager.Singleton.Dialogs.Values.Where(p => p.PersonID == person_id);

                foreach (IDialogue dlg in personDlgs)
                {
                    // The four gates are checked independently. A dialogue whose quest is active
                    // and unconcluded has its texts added and its start and finish hooks fired.
                    if (!string.IsNullOrEmpty(dlg.ParentActivatedQuestID))
                    {
                        if (Player.Current.Quests.ContainsKey(dlg.ParentActivatedQuestID))
                        {
                            var quest = Player.Current.Quests[dlg.ParentActivatedQuestID];
                            if (quest.IsActive && !quest.Conclued)
                            {
                                foreach (var t in dlg.DialogueTextCollection.Values)
                                {
                                    currentTexts.Add(t);
                                }
                                ActiveQuest(dlg);
                                FinishQuest(dlg);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(dlg.ParentConcluedQuestID))
                    {
                        if (Player.Current.Quests.ContainsKey(dlg.ParentConcluedQuestID))
                        {
                            var quest = Player.Current.Quests[dlg.ParentConcluedQuestID];
                            // This gate looks only at Conclued. IsActive does not matter for it.
                            if (quest.Conclued)
                            {
                                foreach (var t in dlg.DialogueTextCollection.Values)
                                {
                                    currentTexts.Add(t);
                                }
                                ActiveQuest(dlg);
                                FinishQuest(dlg);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(dlg.ParentActivatedActionID))
                    {
                        if (Player.Current.Quests.ContainsActionKey(dlg.ParentActivatedActionID))
                        {
                            var action = Player.Current.Quests.GetAction(dlg.ParentActivatedActionID);
                            var quest = action.Quest;
                            // An action gate needs the action's quest to be active and not
                            // concluded. This one also needs the action itself to be unconcluded,
                            // while the next gate needs it concluded.
                            if (quest.IsActive && !quest.Conclued && !action.Conclued)
                            {
                                foreach (var t in dlg.DialogueTextCollection.Values)
                                {
                                    currentTexts.Add(t);
                                }
                                ActiveQuest(dlg);
                                FinishQuest(dlg);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(dlg.ParentConcluedActionID))
                    {
                        if (Player.Current.Quests.ContainsActionKey(dlg.ParentConcluedActionID))
                        {
                            var action = Player.Current.Quests.GetAction(dlg.ParentConcluedActionID);
                            var quest = action.Quest;
                            if (quest.IsActive && !quest.Conclued && action.Conclued)
                            {
                                foreach (var t in dlg.DialogueTextCollection.Values)
                                {
                                    currentTexts.Add(t);
                                }
                                ActiveQuest(dlg);
                                FinishQuest(dlg);
                            }
                        }
                    }

                    // A dialogue with no gate fires its start and finish hooks every time the
                    // texts are collected.
                    if (string.IsNullOrEmpty(dlg.ParentActivatedActionID) &&
                        string.IsNullOrEmpty(dlg.ParentActivatedQuestID) &&
                        string.IsNullOrEmpty(dlg.ParentConcluedActionID) &&
                        string.IsNullOrEmpty(dlg.ParentConcluedQuestID))
                    {
                        ActiveQuest(dlg);
                        FinishQuest(dlg);
                    }

                    // An ungated dialogue's texts are added only if nothing has been collected
                    // yet, so the order of the dialogues matters. For example, if a gated dialogue
                    // that matches comes first, a later ungated one adds no texts. An ungated one
                    // that comes first still adds its texts alongside any later matches.
                    if (currentTexts.Count == 0 &&
                        string.IsNullOrEmpty(dlg.ParentActivatedActionID) &&
                        string.IsNullOrEmpty(dlg.ParentActivatedQuestID) &&
                        string.IsNullOrEmpty(dlg.ParentConcluedActionID) &&
                        string.IsNullOrEmpty(dlg.ParentConcluedQuestID))
                    {
                        foreach (var t in dlg.DialogueTextCollection.Values)
                        {
                            currentTexts.Add(t);
                        }
                    }

                }
            }
            QuestManager.UpdateQuestsPointInMap(true);
            return currentTexts;
        }

        /// <summary>
        /// Finishing marks the quest concluded and inactive. A quest the player does not have is
        /// ignored.
        /// </summary>
        private static void FinishQuest(IDialogue dialog)
        {
            if (!string.IsNullOrEmpty(dialog.FinishQuestID))
            {
                if (Player.Current.Quests.ContainsKey(dialog.FinishQuestID))
                {
                    if (Player.Current.Quests.ContainsKey(dialog.FinishQuestID))
                    {
                        var quest = Player.Current.Quests[dialog.FinishQuestID];
                        quest.Conclued = true;
                        quest.IsActive = false;
                        QuestManager.UpdateQuestsPointInMap(true);
                    }
                }
            }
        }

        private static void ActiveQuest(IDialogue dialog)
        {
            if (!string.IsNullOrEmpty(dialog.QuestActiveID))
            {
                if (QuestManager.Singleton.Quests.ContainsKey(dialog.QuestActiveID) &&
                    !Player.Current.Quests.ContainsKey(dialog.QuestActiveID))
                {
                    var quest = QuestManager.Singleton.Quests[dialog.QuestActiveID];
                    StartQuest(quest);
                }
            }
        }

        /// <summary>
        /// The game starts with quests only for a player who has none. It starts the first entry in
        /// the manager's enumeration order, and does nothing if the manager holds no quests.
        /// </summary>
        public static void StartGame(IActorPersonMap player)
        {
            if (player.Quests.Count == 0 && QuestManager.Singleton.Quests.Count > 0)
            {
                var firstQuest = QuestManager.Singleton.Quests.ElementAt(0);
                StartQuest(firstQuest.Value);
            }
        }

        /// <summary>
        /// The map is refreshed straight after QuestBankManager starts the quest, so the new
        /// quest's points appear at once.
        /// </summary>
        public static void StartQuest(IQuest quest)
        {
            QuestBankManager.StartQuest(quest);
            QuestManager.UpdateQuestsPointInMap(true);
        }
    }
}
