/*
 * Holds the serializable placement of an object in a scene: an identifier, rotation and
 * translation vectors, the scene name, a target object's identifier and a maximum distance, each
 * marked NSerialize.
 */
using System;
using Microsoft.Xna.Framework;
using Nucleus;

namespace Futuron
{
    public class ObjectSceneData
    {
        public ObjectSceneData()
        {
        }

        [NSerialize]
        public string ID
        {
            get; set;
        }

        [NSerialize]
        public Vector3 Rotation
        {
            get; set;
        }

        [NSerialize]
        public Vector3 Translation
        {
            get; set;
        }

        [NSerialize]
        public string SceneName
        {
            get;
            set;
        }

        [NSerialize]
        public String TargetObjectID
        {
            get; set;
        }
        [NSerialize]
        public float MaxDistance
        {
            get; set;
        }
    }
}
