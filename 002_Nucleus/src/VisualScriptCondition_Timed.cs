/*
 * A visual-script condition driven by a millisecond timer. Each Update adds the frame's elapsed
 * milliseconds to a private counter. Once the counter exceeds Tick, the condition becomes true,
 * false with Inverse, or toggles with Reversal. With EndRestart set, the counter then returns to
 * zero. Before that, the condition is held false (true with Inverse), except with Reversal, where
 * it keeps its last value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus.Rendering;
using Nucleus.Skinning;

namespace Nucleus
{
    public class VisualScriptCondition_Timed : VisualScriptNode_Condition
    {
        private int Timer = 0;
        public int Tick { get; set; }

        // restarts the timer when it ends
        public bool EndRestart { get; set; }

        // the effect is reversed only when timer ends.
        public bool Reversal { get; set; }

        // always opposite to condition state
        public bool Inverse { get; set; }


        public VisualScriptCondition_Timed(VisualScript script)
            : base(script)
        {
            Name = "Timed";
            Tick = 1000;
            EndRestart = true;
        }

        public override void Update()
        {
            base.Update();
            CheckCondition();
        }

        private void CheckCondition()
        {
            // Elapsed time is cut to whole milliseconds: at 60 fps each 16.67 ms frame adds 16, so
            // a Tick of 1000 is passed on frame 63 (1008).
            Timer += (int)Core.Instance.GameTime.ElapsedGameTime.TotalMilliseconds;

            if (Timer > Tick)
            {
                if (Reversal)
                {
                    // Reversal is tested first, so it takes precedence over Inverse.
                    Condition = !Condition;
                }
                else if (Inverse)
                {
                    Condition = false;
                }
                else
                {
                    Condition = true;
                }

                if (EndRestart)
                {
                    Timer = 0;
                }
            }
            else if (!Reversal)
            {
                if (Inverse)
                {
                    Condition = true;
                }
                else
                {
                    Condition = false;
                }
            }

        }
    }
}
