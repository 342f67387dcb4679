/*
 * Scripts a fight with three CorvoVigia crows and ReiCorvo, run as a sequence of flags checked in
 * Update. The constructor deactivates the Matriarca quest, spawns the crows aimed at the player,
 * and during a cutscene sends ReiCorvo, as an NPC, toward the player's position at its own height.
 * When ReiCorvo arrives, its dialogue plays and EndTalk turns the crows into enemies. Once all
 * crows are dead ReiCorvo becomes an enemy; when the player's HP falls to 50 or below, a final
 * dialogue plays and EndTextFinal marks ReiCorvo dead. The base Update concludes the quest when
 * its actions are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Futuron.Quest.History;
using Futuron.UI.Gameplay;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.UI;

namespace Futuron.Quest
{
    public class SiegeOfCrowsQuest : QuestBankBase
    {
        private Personage kingChrow;
        private List<Personage> chrows = new List<Personage>();
        private bool dialogueReiCorvo;

        private bool isDeadChrows;
        private bool isKingChrowAtack;
        private bool kingChrowWin;

        public SiegeOfCrowsQuest(IQuest quest)
            : base(quest)
        {
            QuestManager.Singleton.Quests["Matriarca"].IsActive = false;

            chrows.Add(GetChrow(null, CharacterActorEnum.CorvoVigia, new Vector3(1033, 280, 8080)));
            chrows.Add(GetChrow(null, CharacterActorEnum.CorvoVigia, new Vector3(1149, 260, 9990)));
            chrows.Add(GetChrow(null, CharacterActorEnum.CorvoVigia, new Vector3(1756, 240, 11609)));

            for (int i = 0; i < chrows.Count; i++)
            {
                SceneBase.Current.AddControl(chrows[i]);
            }
            
            if (SceneBase.Current.Controls.ContainsKey("ReiCorvo"))
            {
                kingChrow = SceneBase.Current["ReiCorvo"] as Personage;
            }
            else
            {
                kingChrow = new Personage(CharacterActorEnum.ReiCorvo);
                SceneBase.Current.AddControl(kingChrow);
            }

            kingChrow.Character.CharacterType = CharacterTypeEnum.Npc;
            kingChrow.Character.Position = new Vector3(694, 250, 10569);
            kingChrow.AIManager.CharacterPhysics.Sphere.Position = new Vector3(694, 250, 10569);
            kingChrow.AIManager.IsTrackTarget = true;
            // The target center is the player's position at ReiCorvo's height. Its radius is read
            // before BoundsRadius is changed to 120 below.
            var trackCenter = Player.Current.Position;
            trackCenter.Y = kingChrow.Character.Position.Y;
            kingChrow.AIManager.TrackTarget = new BoundingSphere(trackCenter, kingChrow.Character.BoundsRadius);
            kingChrow.AIManager.CharacterBrain.FarPlaneDistance = 50000;
            kingChrow.Character.BoundsRadius = 120;
            kingChrow.AIManager.MaxDistance = 7000;

            Player.Current.OnCutScene = true;
        }

        private Personage GetChrow(String id, CharacterActorEnum type, Vector3 position)
        {
            // Each crow targets the player with a 350 bounds radius and stays an NPC until EndTalk
            // makes it an enemy and shrinks the radius to 80.
            return new Personage(id, type, CharacterTypeEnum.Npc, position, 50000)
            {
                AIManager =
                               {
                                   MaxDistance = 7000,
                                   CharacterTarget = Player.Current.Character
                               },
                Character = { BoundsRadius = 350 },
                Visible = true,
                Enabled = true
            };
        }

        public override void Update()
        {
            // Runs once, when ReiCorvo reaches its track target. The first dialogue entry is shown
            // and EndTalk waits for it to end.
            if (!dialogueReiCorvo && kingChrow.AIManager.TrackTargetConclued)
            {
                var dialog = QuestHelper.CurrentDialogue(kingChrow.Character);
                GameplayUIs.AddDialogue(dialog.Values.ElementAtOrDefault(0),true);
                GameplayUIs.Current.DialogBox.EndTextSimpleEvent.Add(EndTalk);
                dialogueReiCorvo = true;
            }

            if (!isDeadChrows)
            {
                // Latches to true once every crow is dead; with an empty list Any is false, so
                // this would be true at once.
                isDeadChrows = !chrows.Any((c) => !c.Character.IsDead);
            }

            // Runs once after the crows die. It concludes the Gangue action and stops tracking so
            // ReiCorvo fights as an enemy.
            if (isDeadChrows && !isKingChrowAtack)
            {
                QuestManager.Singleton.Quests.ActionCollection["Gangue"].Conclued = true;
                kingChrow.AIManager.IsTrackTarget = false;
                kingChrow.Character.CharacterType = CharacterTypeEnum.Enemy;
                isKingChrowAtack = true;
                kingChrow.Character.BoundsRadius = 80;
            }

            // This fight ends when the player's HP is 50 or less, not when ReiCorvo is beaten.
            // Setting its type to None and clearing its target stops its attack.
            if (!kingChrowWin && isKingChrowAtack && Player.Current.Character.Attributes.HP <= 50)
            {
                QuestManager.Singleton.Quests.ActionCollection["ReiCorvo"].Conclued = true;
                var dialog = QuestHelper.CurrentDialogue(kingChrow.Character);
                GameplayUIs.AddDialogue(dialog.ElementAtOrDefault(0).Value, true);
                kingChrowWin = true;
                kingChrow.Character.CharacterType = CharacterTypeEnum.None;
                GameplayUIs.Current.DialogBox.EndTextSimpleEvent.Add(EndTextFinal);
                kingChrow.AIManager.CharacterTarget = null;
            }

            base.Update();
        }

        public void EndTextFinal()
        {
            // Unhooks itself before marking ReiCorvo dead, so it runs once.
            GameplayUIs.Current.DialogBox.EndTextSimpleEvent.Remove(EndTextFinal);
            kingChrow.Character.IsDead = true;
        }

        public void EndTalk()
        {
            GameplayUIs.Current.DialogBox.EndTextSimpleEvent.Remove(EndTalk);

            Player.Current.OnCutScene = false;

            for (int i = 0; i < chrows.Count; i++)
            {
                var c = chrows[i];
                // Later crows are slower: the three speeds drop by 0, 70 and 140.
                c.Character.MoveSpeed -= 70 * i;
                c.Character.CharacterType = CharacterTypeEnum.Enemy;
                c.Character.BoundsRadius = 80;
            }

            kingChrow.AIManager.IsTrackTarget = true;
            kingChrow.Character.CharacterType = CharacterTypeEnum.Npc;
            // ReiCorvo walks to a fixed point as an NPC until the crows are dead.
            kingChrow.AIManager.TrackTarget = new BoundingSphere(new Vector3(397, 221, 11135), kingChrow.Character.CollisionRadius);
        }
    }
}
