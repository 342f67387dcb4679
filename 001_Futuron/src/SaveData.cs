/*
 * Holds the persistent save: graphics options, a list of player saves, the language and the
 * selected CurrentSave. NewSave snapshots the player, quests, tag character and scene objects into
 * a new PlayerSaveData and puts it at the front of Saves. LoadSave resets the scene and rebuilds
 * the player and world from CurrentSave. EndedLoading falls back to the list's last entry when
 * nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Nucleus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Futuron
{
    /// <summary>
    /// Two graphics flags; SaveData's constructor sets both to false.
    /// </summary>
    public class SaveOptionsData
    {
        [NSerialize]
        public bool LowResolution { get; set; }

        [NSerialize]
        public bool AdvancedGraphics { get; set; }
    }

    public class SaveData : ISaveFile
    {
        public const string Path = "savefile.futuron";

        [NSerialize]
        public SaveOptionsData Options { get; set; }

        [NSerialize]
        public List<PlayerSaveData> Saves { get; set; }

        /// <summary>
        /// Unlike the properties, this has no NSerialize mark. It is set by EndedLoading or NewSave
        /// and read by LoadSave.
        /// </summary>
        public PlayerSaveData CurrentSave;

        [NSerialize]
        public string CurrentLanguage { get; set; }

        /// <summary>
        /// Options and Saves are created here so neither is null. CurrentSave starts null.
        /// </summary>
        public SaveData()
        {
            this.Options = new SaveOptionsData();

            this.Options.AdvancedGraphics = false;
            this.Options.LowResolution = false;

            this.Saves = new List<PlayerSaveData>();
        }

        public void CopyData()
        {
        }

        public void LoadDefault()
        {

        }

        public void LoadSave()
        {
            // Reset runs before the null check, so the scene is reset even when there is no save
            // to apply.
            SceneBase.Reset();

            if (this.CurrentSave != null)
            {
                Player.Change(CharacterManager.MakeCharacters(this.CurrentSave.CharacterActor, this.CurrentSave.ID));

                // The saved position is the physics sphere's position, matching how NewSave
                // records it; the sphere, player and character sit at that position (the
                // character's Position setter adds its TranslationOffset itself).
                Player.Current.Physics.Sphere.Position = this.CurrentSave.PlayerPosition;
                Player.Current.Position = this.CurrentSave.PlayerPosition;
                Player.Current.Character.Position = this.CurrentSave.PlayerPosition;

                // A level of 0 counts as nothing to restore. The character is placed, but
                // attributes, tag, scene objects, quests and the velocity reset are all skipped.
                if (this.CurrentSave.PlayerAttributes.Lvl > 0)
                {
                    Player.Current.Character.Attributes.CopyProperties(CurrentSave.PlayerAttributes);

                    // NewSave fills tag attributes only when the tag was a Character, so a null
                    // here means no tag is rebuilt.
                    if (this.CurrentSave.TagPlayerAttributes != null)
                    {
                        Character tagChar = CharacterManager.MakeCharacters(this.CurrentSave.TagCharacterActor);
                        tagChar.Attributes.CopyProperties(CurrentSave.TagPlayerAttributes);

                        Player.Current.Character.Tag = tagChar;
                    }

                    if (this.CurrentSave.SceneData.SceneObjects != null)
                    {
                        for (int i = 0; i < this.CurrentSave.SceneData.SceneObjects.Count; i++)
                        {
                            ObjectSceneData objectScene = this.CurrentSave.SceneData.SceneObjects[i];

                            // A saved object is applied only if its ID exists in the current scene
                            // and it was recorded in that same scene; all others are ignored.
                            if (SceneBase.Current.Controls.ContainsKey(objectScene.ID) &&
                                SceneBase.Current.ID == objectScene.SceneName)
                            {
                                IControl control = SceneBase.Current.Controls[objectScene.ID];

                                // The Personage and ActorControl checks are independent. A control
                                // matching both gets both, with the ActorControl position applied
                                // last.
                                if (control is Personage)
                                {
                                    Personage obj = (Personage)control;
                                    // Mirrors NewSave, which records a personage's position from
                                    // its AI physics sphere.
                                    obj.AIManager.CharacterPhysics.Sphere.Position = objectScene.Translation;
                                    obj.Character.Rotation = objectScene.Rotation;

                                    if (!string.IsNullOrEmpty(objectScene.TargetObjectID))
                                    {

                                        // NewSave writes "" when there is no target, which the
                                        // check above skips. A target whose ID is unknown to
                                        // CharacterManager.Infos leaves both target and
                                        // MaxDistance unchanged.
                                        if (CharacterManager.Infos.ContainsKey(objectScene.TargetObjectID))
                                        {
                                            obj.AIManager.CharacterTarget = CharacterManager.Infos[objectScene.TargetObjectID];
                                            obj.AIManager.MaxDistance = objectScene.MaxDistance;
                                        }
                                    }
                                }

                                if (control is ActorControl)
                                {
                                    ActorControl obj = (ActorControl)control;
                                    obj.Position = objectScene.Translation;
                                    obj.Rotation = objectScene.Rotation;
                                }


                            }

                        }
                    }

                    if (this.CurrentSave.QuestData.Quests != null)
                    {
                        for (int i = 0; i < this.CurrentSave.QuestData.Quests.Count; i++)
                        {
                            Quest.IQuest quest = this.CurrentSave.QuestData.Quests[i];

                            // The live quest definition is looked up by the saved ID, and saved
                            // values are copied onto it rather than used directly.
                            Quest.IQuest newQuest = Quest.QuestManager.Singleton.Quests[quest.ID];

                            // Actions are paired by position, not key. For example, the second
                            // saved action is copied onto the definition's second action, so both
                            // must list actions in the same order.
                            for (int j = 0; j < quest.Actions.Count; j++)
                            {
                                Quest.IAction currentAction = newQuest.Actions.ElementAt(j).Value;
                                Quest.IAction oldAction = quest.Actions.ElementAt(j).Value;

                                // For an unfinished quest, each saved action's Conclued is cleared
                                // before copying, so the quest resumes with no action marked
                                // concluded.
                                if (!quest.Conclued)
                                {
                                    oldAction.Conclued = false;
                                }

                                // Actions with an empty name are not copied and keep the
                                // definition's values.
                                if (!String.IsNullOrEmpty(oldAction.ActionName))
                                {
                                    currentAction.CopyProperties(oldAction);
                                }
                            }

                            // Quest-level properties are copied after its actions.
                            newQuest.CopyProperties(quest);

                            Player.Current.Quests.Add(newQuest.ID, newQuest);

                            // Only quests that are active and not concluded are started again.
                            if (newQuest.IsActive && !newQuest.Conclued)
                            {
                                Quest.QuestBankManager.StartQuest(newQuest);
                            }
                        }
                    }

                    // Zeroed after everything else is restored, so the player starts at rest at
                    // the saved position.
                    Player.Current.Physics.Sphere.AngularVelocity = Vector3.Zero;
                    Player.Current.Physics.Sphere.LinearVelocity = Vector3.Zero;
                }
            }
        }

        /// <summary>
        /// If Saves is empty, CurrentSave stays null and LoadSave then only resets the scene.
        /// </summary>
        public void EndedLoading()
        {
            if (this.Saves.Count > 0 && this.CurrentSave == null)
                this.CurrentSave = this.Saves[this.Saves.Count - 1];
        }

        /// <summary>
        /// Replaces CurrentSave with a fresh snapshot and returns this SaveData, not the new
        /// PlayerSaveData.
        /// </summary>
        public SaveData NewSave()
        {
            this.CurrentSave = new PlayerSaveData();


            this.CurrentSave.PlayerAttributes.CopyProperties(Player.Current.Character.Attributes);
            this.CurrentSave.PlayerPosition = Player.Current.Physics.Sphere.Position;
            this.CurrentSave.ID = Player.Current.Character.ID;

            this.CurrentSave.QuestData.Quests = new List<Quest.IQuest>();


            foreach (Quest.IQuest playerQuest in Player.Current.Quests.Values)
            {
                // Quests and actions are copied into StandardQuest and StandardAction. The saved
                // list therefore holds these concrete types, whatever types the player's quests
                // have.
                Quest.StandardQuest quest = new Quest.StandardQuest();

                quest.CopyProperties(playerQuest);

                foreach (KeyValuePair<string, Quest.IAction> kv in playerQuest.Actions)
                {
                    Quest.StandardAction action = new Quest.StandardAction();

                    action.CopyProperties(kv.Value);

                    quest.Actions.Add(action);
                }

                this.CurrentSave.QuestData.Quests.Add(quest);
            }

            this.CurrentSave.CharacterActor = Player.Current.Character.CharacterActor;

            // Any other kind of tag is not saved, leaving TagPlayerAttributes for LoadSave's null
            // check.
            if (Player.Current.Character.Tag != null && Player.Current.Character.Tag is Character)
            {
                Character tagChar = (Character)Player.Current.Character.Tag;
                this.CurrentSave.TagCharacterActor = tagChar.CharacterActor;
                this.CurrentSave.TagPlayerAttributes = new SavePlayerAttributesData();
                this.CurrentSave.TagPlayerAttributes.CopyProperties(tagChar.Attributes);
            }

            // Actor controls are stored with their own Position. Personages are stored below with
            // their AI sphere position and target. A control of both kinds is recorded twice.
            var controls = SceneBase.Current.Controls.Where(o => o.Value is ActorControl);

            for (int i = 0; i < controls.Count(); i++)
            {
                ActorControl control = (ActorControl)controls.ElementAt(i).Value;

                this.CurrentSave.SceneData.SceneObjects.Add(new ObjectSceneData()
                {
                    ID = control.ID,
                    Rotation = control.Rotation,
                    Translation = control.Position,
                    SceneName = SceneBase.Current.ID
                });
            }

            var personages = SceneBase.Current.Controls.Values.Where(p => p is Personage).Select(p=>(Personage)p);

            for (int i = 0; i < personages.Count(); i++)
            {
                Personage person = personages.ElementAt(i);

                this.CurrentSave.SceneData.SceneObjects.Add(new ObjectSceneData()
                {
                    ID = person.Character.ID,
                    Rotation = person.Character.Rotation,
                    Translation = person.AIManager.CharacterPhysics.Sphere.Position,
                    TargetObjectID = (person.AIManager.CharacterTarget != null) ? person.AIManager.CharacterTarget.ID : "",
                    MaxDistance = (person.AIManager.CharacterTarget != null) ? person.AIManager.MaxDistance : 0,
                    SceneName = SceneBase.Current.ID
                });
            }

            // The newest save goes to index 0, ahead of earlier ones.
            Saves.Insert(0,CurrentSave);

            return this;
        }
    }
}
