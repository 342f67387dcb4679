/*
 * Draws a full-viewport colour overlay after each 2D render to fade the screen to black or back to
 * transparent. The constructor registers AfterDraw with the render manager and Dispose removes it,
 * so an undisposed instance keeps drawing. BeginFadeOut or BeginFadeIn starts a timed fade.
 * AfterDraw then advances the timer by each frame's elapsed milliseconds and lerps the colour.
 * When time runs out it raises OnFinishedFadeOut or OnFinishedFadeIn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.Rendering;

namespace Futuron
{

    public class TransitionMaker:IDisposable
    {
        protected int timeToFinish;
        protected int timer;

        protected bool fadingOut;
        protected bool fadingIn;


        protected Color currentColor;

        public TransitionMaker()
        {
            Core.Instance.RenderManager2D.RenderAction.AfterRenderActions.Add(AfterDraw);
            currentColor = Color.Transparent;
        }

        public void Dispose()
        {
            Core.Instance.RenderManager2D.RenderAction.AfterRenderActions.Remove(AfterDraw);
        }


        public event SetVoid OnFinishedFadeIn;
        public event SetVoid OnFinishedFadeOut;


        public void BeginFadeOut(int duration)
        {
            // A new fade is ignored while either fade is running, so it cannot cut one short.
            if (!fadingOut && !fadingIn)
            {
                timeToFinish = duration;
                fadingOut = true;
                timer = 0;
            }
        }

        public void BeginFadeIn(int duration)
        {
            if (!fadingOut && !fadingIn)
            {
                timeToFinish = duration;
                fadingIn = true;
                timer = 0;
            }
        }

        public bool Finished { get { return !fadingIn && !fadingOut; } }

        public void AfterDraw()
        {
            if (fadingOut || fadingIn)
            {

                timer += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;

                // On completion the colour is pinned, black after a fade-out and transparent after
                // a fade-in. The flags clear before the matching event is raised.
                if (timer >= timeToFinish)
                {
                    bool wasFadingIn = fadingIn;
                    bool wasFadingOut = fadingOut;
                    fadingIn = false;
                    fadingOut = false;

                    if (wasFadingIn)
                    {
                        currentColor = Color.Transparent;
                        if (OnFinishedFadeIn != null)
                            OnFinishedFadeIn();
                    }
                    if (wasFadingOut)
                    {
                        currentColor = Color.Black;
                        if (OnFinishedFadeOut != null)
                            OnFinishedFadeOut();
                    }
                }

            }
            float factor = 0;


            // A timer of 0 leaves the factor at 0, avoiding 0/0 before any fade has run. Example:
            // 250 ms into a 1000 ms fade-out gives factor 0.25, a quarter of the way to black.
            // After completion both flags are clear, so the pinned colour is drawn unchanged.
            if (timer != 0)
                factor = (float)timer / (float)timeToFinish;

            IDrawer2D d = Core.Instance.RenderManager2D.Drawer;

            d.Begin();

            if (fadingIn)
                currentColor = Color.Lerp(Color.Black, Color.Transparent, factor);
            else if (fadingOut)
                currentColor = Color.Lerp(Color.Transparent, Color.Black, factor);
            d.DrawRectangle(Core.Instance.GraphicsDevice.Viewport.Bounds, currentColor);

            d.End();



        }
    }
}
