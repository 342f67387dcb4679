/*
 * Holds one player's save record. The record covers the main and tag characters' attributes and
 * actors, the position, quest and scene data, and a timestamp, all marked for NSerialize. The
 * constructor fills in empty attribute, quest and scene data and stamps the current time.
 * TagPlayerAttributes starts as null.
 */
using System;
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron
{
    public class PlayerSaveData
    {
        [NSerialize]
        public string ID { get; set; }
        [NSerialize]
        public SavePlayerAttributesData PlayerAttributes { get; set; }
        [NSerialize]
        public CharacterActorEnum CharacterActor { get; set; }
        [NSerialize]
        public SavePlayerAttributesData TagPlayerAttributes { get; set; }
        [NSerialize]
        public CharacterActorEnum TagCharacterActor { get; set; }
        [NSerialize]
        public Vector3 PlayerPosition { get; set; }
        [NSerialize]
        public SaveQuestData QuestData { get; set; }
        [NSerialize]
        public SaveObjectSceneData SceneData { get; set; }
        [NSerialize]
        public DateTime DateTime { get; set; }

        public PlayerSaveData()
        {
            PlayerAttributes = new SavePlayerAttributesData();
            QuestData = new SaveQuestData();
            SceneData = new SaveObjectSceneData();
            DateTime = DateTime.Now;
        }
    }
}
