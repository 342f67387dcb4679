/*
 * Builds a full-screen "Installing..." overlay: a translucent black layer, a centred label and ten
 * arrow sprites added once their texture finishes loading. Each Draw spins every arrow and moves
 * it around the label's position by the frame's elapsed time, then lets the base class draw the
 * children.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.Rendering;

namespace Futuron
{
    public class InstallationOverlay : BaseControl
    {
        public SpriteControl RectOverlay;

        public SpriteControl Installing;
        public List<SpriteControl> Arrows;

        public InstallationOverlay()
        {
            RectOverlay = new SpriteControl();
            // Alpha 120 of 255 darkens the 800x480 screen while leaving it partly visible.
            RectOverlay.BoundsRectangleColor = new Color(0, 0, 0, 120);
            RectOverlay.Bounds = new Rectangle(0, 0, 800, 480);
            this.AddControl(RectOverlay);

            Installing = new SpriteControl();
            Installing.Text = "Installing...";
            Installing.Font = Core.Instance.ContentManager.LoadFont(@"fonts/nFont18.nf");
            // Centred against the overlay's bounds, so the label's position is also the pivot the
            // arrows circle in Draw.
            Installing.Bounds = RectangleUtil.CenterRectangle(Installing.Bounds, RectOverlay.Bounds);
            this.AddControl(Installing); 
            
            Arrows = new List<SpriteControl>();
            var c = Core.Instance;
            // OnLoadedArrow adds the arrows once the texture has loaded, before Load returns.
            c.ContentManager.Load<Texture2D>(@"textures\seta", OnLoadedArrow, null);
        }

        void OnLoadedArrow(object texture, object state)
        {
            for (int i = 0; i < 10; i++)
            {
                var spr = new SpriteControl();
                spr.Texture = (Texture2D)texture;
                // An origin at the texture centre makes each arrow spin around its middle rather
                // than its corner.
                spr.Origin = new Vector2(spr.Texture.Width / 2, spr.Texture.Height / 2);
                spr.Bounds = new Rectangle(0, 0, 64, 64);
                spr.RotationAngle = RandomUtil.Next(0f, MathHelper.Pi, 10000f);
                spr.Position = new Vector2(RandomUtil.Next(0, 800), RandomUtil.Next(0, 480));
                this.AddControl(spr);
                Arrows.Add(spr);
            }
        }

        public override void Draw()
        {
            // Arrows stays empty until the texture callback runs, so before then the loop does
            // nothing.
            for (int i = 0; i < Arrows.Count; i++)
            {
                var item = Arrows[i];
                var delta = Core.Instance.GameTime.ElapsedSeconds();
                // Twenty per second of elapsed time; at 0.016 s per frame the angle grows by 0.32
                // each frame.
                item.RotationAngle += delta * 20;
                item.Position = Vector2Util.RotatePoint(item.Position, Installing.Position, delta);
            }

            base.Draw();
        }
    }
}
