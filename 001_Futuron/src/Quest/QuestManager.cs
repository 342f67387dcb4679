/*
 * Keeps one shared registry of quests by ID, marks actions and quests as concluded, and on each
 * Update keeps the map's quest markers in line with the player's active quests. A quest counts as
 * concluded once all its actions are. Marker refresh is driven by the static oldQuestId, so
 * markers are rebuilt only when the last active quest changes or a caller forces it.
 * QuestCollection adds lookups over the actions of all its quests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron.Quest
{
    public class QuestManager : BaseControl
    {
        public static readonly QuestManager Singleton = new QuestManager();
        public QuestCollection Quests { get; set; }

        public IQuest this[string id]
        {
            get
            {
                // Returns null rather than throwing for an empty or unknown ID.
                if (string.IsNullOrEmpty(id) || !Quests.ContainsKey(id)) return null;
                return Quests[id];
            }
        }
               
        private QuestManager()
        {
            Quests = new QuestCollection();
        }

        public IQuest AddNewQuest(IQuest quest)
        {
            // A duplicate ID is ignored: the first quest stays registered, while the one passed in
            // is still returned.
            if (!Quests.ContainsKey(quest.ID))
            {
                Quests.Add(quest.ID, quest);
            }

            return quest;
        }

        public bool CheckQuestConclued(string id)
        {
            // Indexes the dictionary directly, so an unknown id throws KeyNotFoundException.
            IQuest quest = Quests[id];

            // A quest with no actions counts as concluded, since 0 equals 0; Conclued is never set
            // back to false here.
            if (quest.Actions.Values.Count(a => a.Conclued) == quest.Actions.Count)
            {
                quest.Conclued = true;
                return true;
            }

            return false;
        }

        public bool ActionConclued(string id)
        {
            List<IAction> actions = new List<IAction>();

            foreach (IQuest quest in Quests.Values)
            {
                actions.AddRange(quest.Actions.Values);
            }

            // SingleOrDefault throws InvalidOperationException if two quests hold actions with the
            // same ID.
            IAction action = actions.SingleOrDefault(a => a.ID == id);

            if (action != null)
            {
                action.Conclued = true;
                CheckQuestConclued(action.Quest.ID);
                return true;
            }

            return false;
        }


        public override void Update()
        {
            UpdateQuestsPointInMap(false);

            base.Update();
        }

        public static void UpdateQuestsPointInMap(bool forceUpdate)
        {
            if(Player.Current != null)
            {
                if(Player.Current.Quests.Count > 0)
                {
                    var quests = Player.Current.Quests.Where(q => q.Value.IsActive && !q.Value.Conclued);

                    if (forceUpdate)
                        CleanerQuestsPoints();

                    // Rebuilds only when the last active quest's ID differs from the one seen last
                    // time, or when forced; with no active quests nothing is added, though a
                    // forced call has already cleared the markers.
                    if ((quests.Count() > 0 && quests.Last().Value.ID != oldQuestId) || (quests.Count() > 0 && forceUpdate))
                    {
                        CleanerQuestsPoints();

                        for (int j = 0; j < quests.Count(); j++)
                        {
                            var quest = quests.ElementAt(j).Value;

                            // One marker per quest, for its first unconcluded action; an action at
                            // Vector3.Zero gets none.
                            var action = quest.Actions.Values.FirstOrDefault(a => !a.Conclued);
                            
                            if (action != null && action.Position != Vector3.Zero)
                            {
                                NavstarPoint point = new NavstarPoint(NavstarPointType.Quest, false);
                                point.Position = action.Position;
                                point.Description = action.ActionName;

                                Navstar.Points.Add(point);
                            }
                        }

                        oldQuestId = quests.Last().Value.ID;
                    }
                } 
            }
        }

        private static void CleanerQuestsPoints()
        {
            // ToList takes a snapshot, so removing from Navstar.Points does not alter the sequence
            // being walked.
            var points = Navstar.Points.Where(p => p.PointType == NavstarPointType.Quest).ToList();

            for (int i = 0; i < points.Count(); i++)
            {
                Navstar.Points.Remove(points.ElementAt(i));
            }
        }

        static string oldQuestId = null;
    }

    [NSerialize]
    public class QuestCollection : Dictionary<string, IQuest>
    {
        public ActionCollection ActionCollection
        {
            get
            {
                // Built anew on each read, so ContainsActionKey and GetAction flatten every
                // quest's actions on every call.
                var actions = new ActionCollection();

                for (int i = 0; i < this.Count; i++)
                {
                    var quest = this.ElementAt(i).Value;

                    for (int j = 0; j < quest.Actions.Count; j++)
                    {
                        
                        actions.Add(quest.Actions.ElementAt(j).Value);
                    }
                }

                return actions;
            }

        }

        public bool ContainsActionKey(string key)
        {
            return this.ActionCollection.ContainsKey(key);
        }

        public IAction GetAction(string key)
        {
            return this.ActionCollection[key];
        }
    }
}
