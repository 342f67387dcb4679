/*
 * Holds an array of actor keyframes that only this class or subclasses can assign.
 */
namespace Nucleus
{
    public class ActorAnimationClip
    {
        public Keyframe_Actor[] Frames { get; protected set; }

        public ActorAnimationClip()
        {
        }
    }
}
