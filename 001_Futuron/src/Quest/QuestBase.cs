/*
 * Base for quests: each instance gets a new GUID string as its ID. Actions added through
 * AddNewAction are stamped with that ID and stored keyed by their own ID. The NSerialize tags
 * cover ID, the flags, name, type, description, parent ID and actions, but not LocalizedProperties
 * or ParentQuest. ParentQuest finds its parent by looking ParentQuestID up in
 * QuestManager.Singleton.Quests.
 */
using System;
using System.Collections.Generic;
using Nucleus;

namespace Futuron.Quest
{
    [NSerialize]
    public abstract class QuestBase : IQuest
    {
        private string id;


        /// <summary>
        /// Chains to the parameterless constructor so the ID and collections exist before the name
        /// is set.
        /// </summary>
        public QuestBase(string name):this()
        {
            this.QuestName = name;
        }

        private ActionCollection actions = new ActionCollection();


        public QuestBase()
        {
            id = Guid.NewGuid().ToString();
            this.Actions = new ActionCollection();
            LocalizedProperties = new LocalizedProperties();
        }

        [NSerialize]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        [NSerialize]
        public bool Conclued
        {
            get;
            set;
        }
        [NSerialize]
        public bool IsActive
        {
            get;
            set;
        }

        [NSerialize]
        public string QuestName
        {
            get;
            set;
        }

        [NSerialize]
        public ActionCollection Actions
        {
            get { return actions; }
            set { actions = value; }
        }

        public IAction AddNewAction(IAction action)
        {
            // The ID is copied into the action at add time, so an action added before ID is
            // reassigned keeps the earlier quest ID.
            action.ParentQuestID = this.ID;

            if (Actions == null) Actions = new ActionCollection();

            Actions.Add(action.ID.ToString(), action);

            return action;
        }

        public void AddRangeActions(List<IAction> actions)
        {
            if (actions != null)
            {
                foreach (var i in actions)
                    AddNewAction(i);
            }
        }


        public IQuest ParentQuest
        {
            get
            {
                // A null or empty ParentQuestID yields null; any other value is looked up directly
                // in the manager's Quests.
                if (String.IsNullOrEmpty(this.ParentQuestID))
                    return null;
                else
                    return QuestManager.Singleton.Quests[this.ParentQuestID];
            }
        }

        [NSerialize]
        public string ParentQuestID { get; set; }


        [NSerialize]
        public QuestTypeEnum QuestType
        {
            get;
            set;
        }

        [NSerialize]
        public string Description
        {
            get;
            set;
        }

        public LocalizedProperties LocalizedProperties
        {
            get;
            set;
        }
    }

}
