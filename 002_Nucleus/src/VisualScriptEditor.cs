using System;
using System.Linq;

using Nucleus;
using Nucleus.Rendering;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Links script nodes by dragging. A press on a connector starts a link, and a release over
    /// another node's connector completes it.
    /// </summary>
    public class VisualScriptEditor
    {
        public SpriteFont SpriteFont;
        public SpriteFont SpriteFont2;

        public VisualScript Script;

        private VisualScriptNode manipulating;
        private Vector2 manipulatingDelta;

        private VisualScriptNode connectingFrom;
        private BezierCurve2D connectingCurve;

        protected bool leftMouseUp, leftMousePress, leftMouseDown;

        protected Vector2 mousePos;
        protected Rectangle mouseRect;

        protected VisualScriptConnection FromConnection, ToConnection;

        protected string additionalStuff;
        protected string additionalStuff2;

        public bool ShowConditionStatus { get; set; }

        public VisualScriptEditor(VisualScript script)
        {
            this.Script = script;

            SpriteFont = Core.Instance.ContentManager.Load<SpriteFont>("VisualScriptFont");
            SpriteFont2 = Core.Instance.ContentManager.Load<SpriteFont>("VisualScriptFont2");

            // Hooks AfterDraw to run after each 3D render pass.
            Core.Instance.RenderManager3D.RenderAction.AfterRenderActions.Add(AfterDraw);

            ShowConditionStatus = true;

            // Adds the live mouse position to the debug overlay.
            Core.Instance.DebugManager.AddDebugString(MousePos);

        }

        private void AfterDraw()
        {
            var d = Core.Instance.RenderManager2D.Drawer;
        }

        /// <summary>
        /// The curve is created once and cached in cond.Tag, and its endpoints are recomputed on
        /// every call. cond.Tag1 must hold a Rectangle, as set when a drag starts, or the cast
        /// throws.
        /// </summary>
        protected void DrawActorCondition(VisualScriptNode_Condition cond, VisualScriptNode_Actor actor, IDrawer2D drawer, Rectangle actorRect)
        {
            BezierCurve2D bc;

            if (cond.Tag is BezierCurve2D) { }
            else
            {
                bc = new BezierCurve2D();
                bc.AddPoint(cond.Position, cond.Position);
                bc.AddPoint(actor.Position, actor.Position);
                cond.Tag = bc;
            }

            bc = (BezierCurve2D)cond.Tag;

            bc.Color = Color.Black;

            var rect = (Rectangle)cond.Tag1;

            // A 10×20 arrow sits just past the right edge of the condition rectangle. It is
            // vertically centred on the line thickness.
            var arrow = new Rectangle(0, 0, 10, 20);
            arrow = RectangleUtil.Center(arrow, CenterPosition.Right, rect);
            arrow.X += arrow.Width;
            arrow.Y = arrow.Y + (arrow.Height / 2 - bc.Thickness / 2);

            var v1 = new Vector2(arrow.X, arrow.Y);
            var v2 = new Vector2(actorRect.X + actorRect.Width, actorRect.Y + bc.Thickness);

            // Control points are offset 100 px so the curve leaves the condition heading right.
            var p1 = bc.Points[0];
            p1.Point = v1;
            p1.Control = v1 + new Vector2(100f, 0);

            var p2 = bc.Points[1];
            p2.Point = v2;
            p2.Control = v2 - new Vector2(100f, -50f);

            bc.CustomDraw(drawer);
        }

        private string MousePos()
        {
            return "Mouse Position: " + mousePos;
        }

        protected Rectangle HandleConnectionDrawLogic(VisualScriptNode node, Rectangle rect, VisualScriptConnection connection)
        {
            return HandleConnectionDrawLogic(node, rect, connection, null);
        }

        /// <summary>
        /// Runs per node and per connector while drawing. With no link in progress, a press on rect
        /// starts one from this node and stores rect in Tag1. Over another node, a release
        /// completes the link. On the source node itself, the returned rectangle follows the mouse.
        /// </summary>
        protected Rectangle HandleConnectionDrawLogic(VisualScriptNode node, Rectangle rect, VisualScriptConnection connection, string additional)
        {
            Rectangle result = rect;

            if (connectingFrom == null)
            {
                if (leftMousePress && mouseRect.Intersects(rect) && leftMousePress && connectingFrom == null)
                {
                    node.Tag1 = result;
                    // Starting a link cancels any node being dragged.
                    manipulating = null;
                    connectingFrom = node;
                    FromConnection = connection;
                    additionalStuff = additional;
                }
            }
            else if (connectingFrom != node)
            {
                if (leftMouseUp && rect.Intersects(mouseRect))
                {
                    ToConnection = connection;
                    additionalStuff2 = additional;

                    HandleConnect(node);

                }
            }
            else
            {
                result = new Rectangle((int)mousePos.X, (int)mousePos.Y, rect.Width, rect.Height);
            }

            return result;
        }

        /// <summary>
        /// Either end may be the source, so each link kind is checked in both directions. A node
        /// whose type does not match its connector makes the casts throw InvalidCastException.
        /// </summary>
        protected void HandleConnect(VisualScriptNode node)
        {
            var from = connectingFrom;
            var to = node;

            var conn1 = FromConnection;
            var conn2 = ToConnection;

            // If the source connector had no named list, the target's name is used, so the name
            // may come from either end.
            if (additionalStuff == null)
            {
                additionalStuff = additionalStuff2;
            }

            // Object links add the value to the receiver's Objects with no duplicate check.
            if (conn1 == VisualScriptConnection.Object)
            {
                IVisualScriptValue obj = (IVisualScriptValue)from;

                if (conn2 == VisualScriptConnection.Output)
                {
                    if (to is IVisualScriptObjectReceiver)
                    {
                        var objr = (IVisualScriptObjectReceiver)to;
                        objr.Objects.Add(obj);
                    }
                }
            }
            else if (conn2 == VisualScriptConnection.Object)
            {
                IVisualScriptValue obj = (IVisualScriptValue)to;

                if (conn1 == VisualScriptConnection.Output)
                {
                    if (from is IVisualScriptObjectReceiver)
                    {
                        var objr = (IVisualScriptObjectReceiver)from;
                        objr.Objects.Add(obj);
                    }
                }
            }

            if (conn1 == VisualScriptConnection.Output)
            {
                var cond = (VisualScriptNode_Condition)from;

                if (conn2 == VisualScriptConnection.Actor)
                {
                    var actor = (VisualScriptNode_Actor)to;

                    if (String.IsNullOrEmpty(additionalStuff))
                    {
                        actor.Conditions.Add(cond);
                    }
                    else
                    {
                        // The actor must implement IVisualScriptNodeMultipleConditions, and the
                        // name must be a key in AdditionalConditions; otherwise this throws.
                        // Contains keeps each condition in a named list once.
                        var mcond = (IVisualScriptNodeMultipleConditions)actor;
                        var lcond = mcond.AdditionalConditions[additionalStuff];
                        if (!lcond.Contains(cond))
                        {
                            lcond.Add(cond);
                        }
                    }
                }
            }
            else if (conn2 == VisualScriptConnection.Output)
            {
                var cond = (VisualScriptNode_Condition)to;

                if (conn1 == VisualScriptConnection.Actor)
                {
                    var actor = (VisualScriptNode_Actor)from;

                    if (String.IsNullOrEmpty(additionalStuff))
                    {
                        actor.Conditions.Add(cond);
                    }
                    else
                    {
                        var mcond = (IVisualScriptNodeMultipleConditions)actor;
                        var lcond = mcond.AdditionalConditions[additionalStuff];
                        if (!lcond.Contains(cond))
                        {
                            lcond.Add(cond);
                        }
                    }
                }
            }

            if (conn1 == VisualScriptConnection.Actor)
            {
                var actor = (VisualScriptNode_Actor)from;

                if (conn2 == VisualScriptConnection.Output)
                {
                    var cond = (VisualScriptNode_Condition)to;

                    if (String.IsNullOrEmpty(additionalStuff))
                    {
                        actor.Conditions.Add(cond);
                    }
                    else
                    {
                        var mcond = (IVisualScriptNodeMultipleConditions)actor;
                        var lcond = mcond.AdditionalConditions[additionalStuff];
                        if (!lcond.Contains(cond))
                        {
                            lcond.Add(cond);
                        }
                    }
                }
            }
            else if (conn2 == VisualScriptConnection.Actor)
            {
                var actor = (VisualScriptNode_Actor)to;

                if (conn1 == VisualScriptConnection.Output)
                {
                    var cond = (VisualScriptNode_Condition)from;

                    if (String.IsNullOrEmpty(additionalStuff))
                    {
                        actor.Conditions.Add(cond);
                    }
                    else
                    {
                        var mcond = (IVisualScriptNodeMultipleConditions)actor;
                        var lcond = mcond.AdditionalConditions[additionalStuff];
                        if (!lcond.Contains(cond))
                        {
                            lcond.Add(cond);
                        }
                    }
                }
            }

            // The link in progress ends after any drop on another node, whether or not a link was
            // made.
            connectingFrom = null;
        }
    }
}
