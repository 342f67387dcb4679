/*
 * Maps each AnimationTypeEnum to a clip index and a playback speed, held in two parallel
 * dictionaries. The constructor fills 25 entries with indices 0 to 24, all at speed 1. SetConfig
 * writes both dictionaries at once, which keeps them in step, and GetConfig reads both back
 * together.
 */
using System.Collections.Generic;
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron
{
    public class SkinnedConfig
    {

        /// <summary>
        /// Setters are protected, so only this class or subclasses can replace the dictionaries;
        /// callers can still edit entries through SetConfig or the returned dictionaries.
        /// </summary>
        public Dictionary<AnimationTypeEnum, int> AnimationIndex { get; protected set; }

        public Dictionary<AnimationTypeEnum, float> AnimationVelocity { get; protected set; }

        public SkinnedConfig()
        {
            AnimationVelocity = new Dictionary<AnimationTypeEnum, float>();
            AnimationIndex = new Dictionary<AnimationTypeEnum, int>();

            SetConfig(AnimationTypeEnum.FrontDie, 0, 1f);
            SetConfig(AnimationTypeEnum.FrontFall, 1, 1f);
            SetConfig(AnimationTypeEnum.BackDie, 2, 1f);
            SetConfig(AnimationTypeEnum.BackFall, 3, 1f);
            SetConfig(AnimationTypeEnum.PunchReceive, 4, 1f);
            SetConfig(AnimationTypeEnum.Special1, 5, 1f);
            SetConfig(AnimationTypeEnum.Attack1, 6, 1f);
            SetConfig(AnimationTypeEnum.Attack2, 7, 1f);
            SetConfig(AnimationTypeEnum.Attack3, 8, 1f);
            SetConfig(AnimationTypeEnum.Skipped, 9, 1f);
            SetConfig(AnimationTypeEnum.AirJump, 10, 1f);
            SetConfig(AnimationTypeEnum.JumpStoped, 11, 1f);
            SetConfig(AnimationTypeEnum.JumpRunning, 12, 1f);
            SetConfig(AnimationTypeEnum.BigJump, 13, 1f);
            SetConfig(AnimationTypeEnum.Walk, 14, 1f);
            SetConfig(AnimationTypeEnum.Run, 15, 1f);
            SetConfig(AnimationTypeEnum.RunArmed, 16, 1f);
            SetConfig(AnimationTypeEnum.WalkArmedFront, 17, 1f);
            SetConfig(AnimationTypeEnum.WalkArmedBack, 18, 1f);
            SetConfig(AnimationTypeEnum.WalkArmedRight, 19, 1f);
            SetConfig(AnimationTypeEnum.WalkArmedLeft, 20, 1f);
            SetConfig(AnimationTypeEnum.IdleArmed, 21, 1f);
            SetConfig(AnimationTypeEnum.Idle, 22, 1f);
            SetConfig(AnimationTypeEnum.Special2, 23, 1f);
            SetConfig(AnimationTypeEnum.Special3, 24, 1f);
        }

        public void GetConfig(AnimationTypeEnum animType, out int index, out float speed)
        {
            // Throws KeyNotFoundException for a type that was never configured.
            index = AnimationIndex[animType];
            speed = AnimationVelocity[animType];
        }

        public void SetConfig(AnimationTypeEnum animType, int index, float speed = 1f)
        {
            // Indexer assignment replaces an existing entry instead of throwing, so calling
            // SetConfig again for a type remaps it.
            AnimationIndex[animType] = index;
            AnimationVelocity[animType] = speed;
        }
    }
}
