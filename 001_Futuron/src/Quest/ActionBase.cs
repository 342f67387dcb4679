/*
 * Base for serializable quest actions. Each action gets a new GUID as its ID and keeps its parent
 * quest only as ParentQuestID. The quest itself is resolved through QuestManager.Singleton when it
 * is asked for.
 */
using Nucleus;
using System;
using Futuron.Quest;
namespace Futuron.Quest
{
    /// <summary>
    /// Base de construção de uma Ação para Gameplay. Interface de Ação.
    /// </summary>
    [NSerialize]
    public abstract class ActionBase : IAction
    {
        string id;
        IQuest quest;

        #region Ctor
        /// <summary>
        /// Chains to the protected constructor first, so the ID and LocalizedProperties exist
        /// before the title is set; quest must not be null because its ID is read.
        /// </summary>
        public ActionBase(string title, IQuest quest):this()
        {
            this.ActionName = title;
            this.ParentQuestID = quest.ID;
        }

        protected ActionBase() 
        {
            this.LocalizedProperties = new LocalizedProperties();
            this.id = Guid.NewGuid().ToString();
        }
        #endregion

        #region Implemented Services

        [NSerialize]
        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Looked up by ParentQuestID on every access; a null or empty ID returns null instead of
        /// doing a lookup.
        /// </summary>
        public IQuest Quest { get { return string.IsNullOrEmpty(ParentQuestID) ? null : QuestManager.Singleton.Quests[ParentQuestID]; } }

        [NSerialize]
        public string ParentQuestID
        {
            get;
            set;
        }

        [NSerialize]
        public bool Conclued
        {
            get;
            set;
        }
        #endregion

        #region ILocalized
        [NSerialize]
        public string ActionName
        {
            get;
            set;
        }

        [NSerialize]
        public ActionTypeEnum ActionType
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the other properties, this one is not marked NSerialize.
        /// </summary>
        public LocalizedProperties LocalizedProperties
        {
            get;
            set;
        }
        #endregion

        #region ILocation
        [NSerialize]
        public Microsoft.Xna.Framework.Vector3 Position
        {
            get;
            set;
        }
        #endregion
    }
}
