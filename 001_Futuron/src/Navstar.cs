/*
 * Shows a full map or a mini map: a map texture inside a scroll container, a player arrow and
 * markers built from the static Points list. Update rebuilds the marker controls whenever Points
 * changes. It then projects each point's world position through the current camera into
 * map-texture pixels and places its marker. Draw places and rotates the map and the arrow from the
 * player's projected position and heading. In mini mode the map turns around the player and quest
 * markers are pulled to within 33 pixels of the player. Points is shared by every instance and is
 * reset on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.UI;
using Nucleus.UI.Controls;
namespace Futuron
{



    public class Navstar : BaseControl
    {

        /// <summary>
        /// Shared across instances; code adds points here and Update copies them into marker
        /// controls.
        /// </summary>
        public static List<NavstarPoint> Points = new List<NavstarPoint>();

        public ScrollContainerControl ScrollMap;

        public BackgroundControl Map;

        public BackgroundControl PlayerPointMap;

        public BackgroundControl MiniMapBackground;

        public BackgroundControl PointsMap;

        /// <summary>
        /// 0.5 for the mini map and 1 otherwise; it scales the map, the arrow and marker placement.
        /// </summary>
        public float Scale = 1f;

        public int PointsCount { get; set; }

        /// <summary>
        /// Snapshot of Points from the last rebuild; comparing it with Points decides whether the
        /// markers are rebuilt.
        /// </summary>
        private List<NavstarPoint> shownPoints = new List<NavstarPoint>();

        public Navstar(bool mini)
        {

            PointsCount = 0;

            ScrollMap = new ScrollContainerControl();

            ScrollMap.VerticalScrollVisible = false;
            
            if (mini)
            {
                // The mini map is a 40x40 area 50 pixels from the right, with a black background
                // control of the same size.
                ScrollMap.ScrollType = ScrollTypeEnum.All;
                ScrollMap.Right = 50;
                ScrollMap.Top = 10;
                ScrollMap.Width = 40;
                ScrollMap.Height = 40;
                
                MiniMapBackground = AddControl<BackgroundControl>(new BackgroundControl());
                MiniMapBackground.BackgroundColor = Color.Black;
                MiniMapBackground.Right = 50;
                MiniMapBackground.Top = 10;
                MiniMapBackground.Width = 40;
                MiniMapBackground.Height = 40;

               Scale = 0.5f;
            }
            else
            {
                ScrollMap.ScrollType = ScrollTypeEnum.All;
                ScrollMap.Top = 80;
                ScrollMap.Left = 50;
                ScrollMap.Width = 310;
                ScrollMap.Height = 130;
            }



            AddControl(ScrollMap);
            ScrollMap.MaxRows = 1;
           

            Map = new BackgroundControl("textures\\seth\\map");

            ScrollMap.AddNewItem(Map);
            
            // The arrow and the marker layer are children of Map, so they move with it. The
            // arrow's starting place in the centre of the view is replaced in Draw.
            PlayerPointMap = Map.AddControl<BackgroundControl>(new BackgroundControl("textures\\seta"));

            PlayerPointMap.Width = 16;
            PlayerPointMap.Height = 16;
            PlayerPointMap.Left = (int)ScrollMap.Width / 2;
            PlayerPointMap.Top = (int)ScrollMap.Height / 2;

            PointsMap = Map.AddControl<BackgroundControl>(new BackgroundControl());

        }

        /// <summary>
        /// True only for instances built with mini set, because only that constructor path creates
        /// MiniMapBackground.
        /// </summary>
        public bool IsMiniMap
        {
            get { return MiniMapBackground != null; }
        }

        public override void Update()
        {
            if (SceneBase.Current.Camera != null)
            {
                // The point controls are rebuilt when the list changes: a quest step that replaces
                // another keeps the count but brings another point.
                if (!shownPoints.SequenceEqual(Points))
                {
                    // ToList takes a copy, so later edits to Points show up as a difference on the
                    // next Update.
                    shownPoints = Points.ToList();
                    PointsMap.Controls.Clear();

                    for (int i = 0; i < Points.Count; i++)
                    {
                        var point = Points[i];
                        var newPoint = new NavstarPoint(point.PointType, IsMiniMap);
                        newPoint.Position = point.Position;
                        newPoint.Description = point.Description;
                        PointsMap.AddControl(newPoint);
                    }

                    PointsCount = Points.Count;
                }

                var camera = SceneBase.Current.Camera;

                // A viewport the size of the map texture makes Project return texture pixel
                // coordinates for a world position.
                Viewport mapViewport = new Viewport(Map.BackgroundTexture.Bounds);

                // Shifted by 5 pixels on each axis; used only as the centre for clamping quest
                // markers.
                var playerPoint = GetPlayerMapPosition() - Vector2.One * 5;

                for (int i = 0; i < Points.Count; i++)
                {

                    var point = Points[i];

                    Vector3 pos = mapViewport.Project(point.Position, camera.Projection, camera.View, Matrix.Identity);

                    Vector2 pos2d = new Vector2(pos.X, pos.Y);

                    // Finds the marker by index among the NavstarPoint children. This depends on
                    // the rebuild above adding them in Points order, with no other NavstarPoint in
                    // PointsMap.
                    NavstarPoint nav = (NavstarPoint)PointsMap.Controls.Where(n => n.Value is NavstarPoint).ElementAt(i).Value;

                    if (IsMiniMap)
                    {

                        if (nav.PointType == NavstarPointType.Quest)
                        {
                            // Example: player point (100,100) and quest point (160,180) are 100
                            // apart, so the marker moves 33 along direction (0.6,0.8), to
                            // (119.8,126.4).
                            if (Vector2.Distance(playerPoint, pos2d) > 33)
                            {
                                var dir = pos2d - playerPoint;
                                dir.Normalize();
                                pos2d = playerPoint + (dir * 33);
                            }
                        }

                        // Mini-map markers are placed through SpriteOrigin relative to
                        // Map.SpriteOrigin, which Draw sets to the player point, so they turn with
                        // the map. Quest markers and other markers use different factors, and only
                        // the other markers are rescaled.
                        if (nav.PointType == NavstarPointType.Quest)
                            nav.SpriteOrigin = (-pos2d + Map.SpriteOrigin) * (150f * Scale);
                        else
                        {
                            nav.SpriteOrigin = (-pos2d + Map.SpriteOrigin) * (0.526f * Scale);
                            nav.Scale = new Vector2(Scale);
                        }


                    }
                    else
                    {
                        // In the full map the marker's Origin is simply the scaled projected
                        // position.
                        nav.Origin = pos2d * Scale;
                    }
                }
            }

            base.Update();
        }

        /// <summary>
        /// Scrolls so the player is in the centre of the view: with player point (400,200) and a
        /// width of 310, HorizontalScroll becomes -245.
        /// </summary>
        public void EnableMap()
        {
            var playerPoint = GetPlayerMapPosition();
            ScrollMap.HorizontalScroll = -(playerPoint.X - ScrollMap.Width / 2);
            ScrollMap.VerticalScroll = -(playerPoint.Y - ScrollMap.Height / 2);            
        }

        public override void Dispose()
        {
            base.Dispose();
            // Points is static, so disposing any instance empties the list for all of them.
            Points = new List<NavstarPoint>();
        }

        public override void Draw()
        {
            base.Draw();
            if (Player.Current != null && Player.Current.Character != null)
            {
                var playerPoint = GetPlayerMapPosition();
                Map.Scale = new Vector2(Scale);

                float rotation = 0f;
                // Heading is the negated character rotation plus the negated world-offset rotation
                // plus 90 degrees; the degree conversions cancel out, so with both rotations at 0
                // it is π/2.
                rotation = MathHelper.ToRadians(MathHelper.ToDegrees(-Player.Current.Character.Rotation.Y) + MathHelper.ToDegrees(-Player.Current.Character.WorldOffset.GetRotation().Y)) + MathHelper.ToRadians(90);
                PlayerPointMap.Scale = new Vector2(Scale);

                if (IsMiniMap)
                {
                    // The mini map keeps the scroll fixed and rotates Map about the player point
                    // by the opposite heading minus 90 degrees, so the map turns while the arrow
                    // stays put.
                    ScrollMap.HorizontalScroll = (ScrollMap.Width / 2);
                    ScrollMap.VerticalScroll = (ScrollMap.Height / 2);
                    Map.SpriteOrigin = playerPoint;
                    Map.Rotation = MathHelper.ToRadians(MathHelper.ToDegrees(-rotation) - 90);

                    PlayerPointMap.Top = PlayerPointMap.Height / 2;
                    PlayerPointMap.Rotation = (rotation);                   
                    PlayerPointMap.Left = -(PlayerPointMap.Width / 2);
                    PlayerPointMap.SpriteOrigin = -playerPoint + Map.SpriteOrigin;
                }
                else
                {                  
                    // The full map does not rotate: the arrow turns about its own centre and moves
                    // to the scaled player point.
                    PlayerPointMap.SpriteOrigin = new Vector2(PlayerPointMap.BackgroundTexture.Width / 2, PlayerPointMap.BackgroundTexture.Height / 2);
                    playerPoint = playerPoint * Scale;
                    PlayerPointMap.Left = playerPoint.X;
                    PlayerPointMap.Top = playerPoint.Y;
                    PlayerPointMap.Rotation = rotation;
                }

            }
        }

        /// <summary>
        /// Returns unscaled map-texture pixels, or Vector2.Zero when there is no player, scene or
        /// camera.
        /// </summary>
        public Vector2 GetPlayerMapPosition()
        {
            if (Player.Current != null && SceneBase.Current != null && SceneBase.Current.Camera != null)
            {
                var camera = SceneBase.Current.Camera;
                

                Viewport mapViewport = new Viewport(Map.BackgroundTexture.Bounds);

                Vector3 pos = mapViewport.Project(Player.Current.Position, camera.Projection, camera.View, Matrix.Identity);

                return new Vector2(pos.X, pos.Y);
            }
            else
                return Vector2.Zero;
        }
    }




}
