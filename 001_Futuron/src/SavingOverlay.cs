/*
 * Starts writing a new save on a thread-pool thread as soon as it is constructed. While the save
 * runs, it shows a dimmed full-screen overlay with a centred "Saving..." text and ten spinning
 * arrows. The worker sets Finished when SaveFile.Save returns, and the next Draw then disables and
 * hides the overlay. The arrows are animated in Draw rather than Update, using the frame's elapsed
 * time.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Microsoft.Xna.Framework.Input.Touch;

namespace Futuron
{
    public class SavingOverlay : BaseControl
    {
        /// <summary>
        /// Created before the worker is queued; the worker writes this object to SaveData.Path.
        /// </summary>
        SaveData Save;
        public SpriteControl RectOverlay;
        public SpriteControl Saving;
        public List<SpriteControl> Arrows;

        protected bool Finished;
        
        public SavingOverlay()
        {
            Save = Player.Save.NewSave();
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(SaveTheFile));

            RectOverlay = new SpriteControl();
            RectOverlay.BoundsRectangleColor = new Color(0, 0, 0, 120);
            RectOverlay.Bounds = new Rectangle(0, 0, 800, 480);
            AddControl<SpriteControl>(RectOverlay);

            Saving = new SpriteControl();
            Saving.Text = "Saving...";
            Saving.Font = Core.Instance.ContentManager.LoadFont("fonts/nFont18.nf");
            Saving.Bounds = RectangleUtil.CenterRectangle(Saving.Bounds, RectOverlay.Bounds);
            AddControl(Saving);
            
            Arrows = new List<SpriteControl>();
            for (int i = 0; i < 10; i++)
            {
                SpriteControl arrow = new SpriteControl();
                arrow.TexturePlace = "textures\\seta";
                // Putting the origin at the texture centre makes each arrow spin in place. This
                // reads Texture, so the texture must be available once TexturePlace is set.
                arrow.Origin = new Vector2(arrow.Texture.Width / 2, arrow.Texture.Height / 2);
                arrow.Bounds = new Rectangle(0, 0, 64, 64);
                // Each arrow starts at a random angle between 0 and π and a random point on the
                // 800×480 area.
                arrow.RotationAngle = RandomUtil.Next(0, MathHelper.Pi, 10000f);
                arrow.Position = new Vector2(RandomUtil.Next(0, 800), RandomUtil.Next(0, 480));
                base.AddControl<SpriteControl>(arrow);
                Arrows.Add(arrow);
            }
        }
       
        private void SaveTheFile(object ob)
        {
            SaveFile.Save(Save, SaveData.Path);
            Finished = true;
        }
        
        public override void Draw()
        {
            for (int i = 0; i < Arrows.Count; i++)
            {
                SpriteControl arrow = Arrows[i];
                float time = Core.Instance.GameTime.ElapsedSeconds();
                arrow.RotationAngle += time * 20;
                // Each frame, an arrow turns by 20 × elapsed seconds radians and orbits the text's
                // position by elapsed seconds radians, about one radian per second.
                arrow.Position = Vector2Util.RotatePoint(arrow.Position, Saving.Position, time);
            }
            if (Finished)
            {
                Enabled = false;
                Visible = false;
            }
            base.Draw();
        }
    }
}
