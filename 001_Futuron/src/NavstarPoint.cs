/*
 * Draws one marker on a map or minimap: a blue dot for friendly points, a red dot for enemies and
 * a textured point for quests. On the full map, a quest point also gets a description label that
 * shows Description when the point is tapped and clears when the user presses outside it.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.UI.Controls;
using Nucleus.Rendering;

namespace Futuron
{
    public class NavstarPoint : BackgroundControl
    {
        public NavstarPointType PointType { get; set; }
        public Vector3 Position { get; set; }
        public bool IsMiniMap { get; set; }
        public LabelControl DescriptionLabel { get; set; }

        public NavstarPoint(NavstarPointType pointType, bool isMiniMap)
        {
            IsMiniMap = isMiniMap;            
            
            // Markers start at 4x4; LoadContent enlarges full-map quest points to 10x10.
            if (IsMiniMap)
            {
                this.Width = 4;
                this.Height = 4;
            }
            else
            {
                this.Width = 4;
                this.Height = 4;
            }

            PointType = pointType;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            
            switch (PointType)
            {
                case NavstarPointType.Friendly:
                    BackgroundColor = Color.Blue;
                    break;
                case NavstarPointType.Enemy:
                    BackgroundColor = Color.Red;
                    break;
                case NavstarPointType.Quest:
                    TextureName = "textures\\map\\point";

                    // DescriptionLabel and both handlers exist only for full-map quest points, so
                    // the handlers always have a label to use; on other points DescriptionLabel
                    // stays null.
                    if (!IsMiniMap)
                    {

                        DescriptionLabel = this.AddControl(new LabelControl());
                        DescriptionLabel.Top = 15;
                        DescriptionLabel.Color = Color.White;
                        DescriptionLabel.Scale = Vector2.One * 0.8f;
                        
                        this.Collision.OnRelease += this.DescriptionOnRelease;
                        this.Collision.OnOutsideDown += this.ClearText;
                        this.Width = 10f;
                        this.Height = 10f;
                    }
                    break;
                default:
                    break;
            }
        }

        public String Description { get; set; }
        
        public void DescriptionOnRelease(UICollisionZone2D zone, bool inside)
        {
            // The text appears only when the release happens inside the point's collision zone.
            if (inside)
            {
                DescriptionLabel.Text = Description;
            }
        }

        public void ClearText(UICollisionZone2D zone)
        {
            DescriptionLabel.Text = string.Empty;
        }

        /// <summary>
        /// Adds nothing to the base drawing.
        /// </summary>
        public override void CustomDraw(IDrawer2D drawer)
        {
            base.CustomDraw(drawer);
        }
    }
}
