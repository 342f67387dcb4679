/*
 * Draws a visual script's nodes as an after-render action of the 3D render manager, and lets the
 * left mouse button move nodes and link them. On each call AfterDraw reads the button and mouse
 * state, drags the held node, and draws nodes, connectors and condition curves. It passes each
 * connector through HandleConnectionDrawLogic. A press on a connector records the source node and
 * its connection kind. A release on another node's connector then calls HandleConnect, which wires
 * a condition to an actor or a value to an object receiver. A press, drag and release spans
 * several frames, so fields carry that state between calls.
 */
using System;
using System.Linq;

using Nucleus;
using Nucleus.Rendering;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class VisualScriptEditor
    {
        public SpriteFont SpriteFont;
        public SpriteFont SpriteFont2;

        public VisualScript Script;

        /// <summary>
        /// The node being dragged and the mouse offset from its Position at the moment of the
        /// press; manipulating is null when nothing is dragged.
        /// </summary>
        private VisualScriptNode manipulating;
        private Vector2 manipulatingDelta;

        /// <summary>
        /// The node a link starts from, or null. connectingCurve is built on first use and then
        /// reused for every later link.
        /// </summary>
        private VisualScriptNode connectingFrom;
        private BezierCurve2D connectingCurve;

        /// <summary>
        /// Left-button states sampled at the start of each AfterDraw; HandleConnectionDrawLogic
        /// reads them during the same frame.
        /// </summary>
        protected bool leftMouseUp, leftMousePress, leftMouseDown;

        protected Vector2 mousePos;
        protected Rectangle mouseRect;

        /// <summary>
        /// The connection kinds and the named condition-list keys of the two ends of a link.
        /// HandleConnectionDrawLogic sets them before HandleConnect reads them.
        /// </summary>
        protected VisualScriptConnection FromConnection, ToConnection;

        protected string fromAdditional;
        protected string toAdditional;

        public bool ShowConditionStatus { get; set; }

        /// <summary>
        /// Loads both fonts, adds AfterDraw to the after-render actions and gives the debug manager
        /// MousePos as a debug string.
        /// </summary>
        public VisualScriptEditor(VisualScript script)
        {
            this.Script = script;

            SpriteFont = Core.Instance.ContentManager.Load<SpriteFont>("VisualScriptFont");
            SpriteFont2 = Core.Instance.ContentManager.Load<SpriteFont>("VisualScriptFont2");

            Core.Instance.RenderManager3D.RenderAction.AfterRenderActions.Add(AfterDraw);

            ShowConditionStatus = true;

            Core.Instance.DebugManager.AddDebugString(MousePos);

        }

        /// <summary>
        /// Draws each node at its Position, 120 wide and NeededSize high, with its connectors and
        /// the conditions linked to each actor. A press on a node's body drags it, a press on a
        /// connector starts a link instead.
        /// </summary>
        private void AfterDraw()
        {
            var d = Core.Instance.RenderManager2D.Drawer;
            var input = Core.Instance.InputManager;

            // Input is sampled once here, so every connector checked this frame sees the same
            // button states.
            leftMouseUp = input.IsMouseButtonRelease(MouseHandlerButton.LeftButton);
            leftMousePress = input.IsMouseButtonPress(MouseHandlerButton.LeftButton);
            leftMouseDown = input.IsMouseButtonDown(MouseHandlerButton.LeftButton);
            mousePos = input.MousePosition;
            mouseRect = input.GetMouseRectangle();

            // The dragged node keeps its offset from the mouse until the button is let go.
            if (manipulating != null)
            {
                if (leftMouseDown)
                {
                    // For example, pressing at (130,60) on a node at (100,50) stores a delta of
                    // (30,10); moving the mouse to (200,200) then puts the node at (170,190).
                    manipulating.Position = mousePos - manipulatingDelta;
                }
                else
                {
                    manipulating = null;
                }
            }

            d.Begin();

            // Conditions come first, so each holds its output connector in Tag1 before an actor
            // draws its link to it.
            foreach (var node in Script.AllNodes.OrderBy(n => n is VisualScriptNode_Condition ? 0 : 1))
            {
                // Every node is 120 pixels wide; its height comes from NeededSize.
                var rect = new Rectangle((int)node.Position.X, (int)node.Position.Y, 120, node.NeededSize);

                // The first node in draw order that contains the press takes the drag. A press
                // that lands on a connector later in this pass clears manipulating again in
                // HandleConnectionDrawLogic.
                if (leftMousePress && manipulating == null && mouseRect.Intersects(rect))
                {
                    manipulating = node;
                    manipulatingDelta = mousePos - node.Position;
                }

                d.DrawRectangle(rect, Color.LightGray);
                d.DrawString(SpriteFont, node.Name, new Vector2(rect.X + 15, rect.Y + 2), Color.Black);

                // Connectors are 10×20: inputs down the left edge, outputs on the right.
                var connector = new Rectangle(rect.X, rect.Y + 5, 10, 20);

                if (node is VisualScriptNode_Condition)
                {
                    var cond = (VisualScriptNode_Condition)node;
                    // The output connector rectangle is stored in Tag1, which DrawActorCondition
                    // and the link curve use as this condition's start point.
                    var output = RectangleUtil.Center(connector, CenterPosition.Right, rect);
                    cond.Tag1 = output;
                    // The returned rectangle is the one drawn, so while this node is the link
                    // source the connector is drawn at the mouse.
                    d.DrawRectangle(HandleConnectionDrawLogic(node, output, VisualScriptConnection.Output), Color.DarkGray);

                    if (ShowConditionStatus)
                    {
                        // Shows the condition's current value, in green when true and in red when
                        // false.
                        d.DrawString(SpriteFont2, cond.Condition.ToString(), new Vector2(rect.X + 15, rect.Bottom - 16), cond.Condition ? Color.DarkGreen : Color.DarkRed);
                    }
                }

                if (node is IVisualScriptValue)
                {
                    var obj = RectangleUtil.Center(connector, CenterPosition.BottomRight, rect);
                    d.DrawRectangle(HandleConnectionDrawLogic(node, obj, VisualScriptConnection.Object), Color.DarkGray);
                }

                if (node is VisualScriptNode_Actor)
                {
                    var actor = (VisualScriptNode_Actor)node;
                    // The actor's main connector sits at the top left of the node.
                    d.DrawRectangle(HandleConnectionDrawLogic(node, connector, VisualScriptConnection.Actor), Color.DarkGray);

                    for (int i = 0; i < actor.Conditions.Count; i++)
                    {
                        // Each condition in the main list draws its curve to this first connector.
                        DrawActorCondition(actor.Conditions[i], actor, d, connector);
                    }

                    // Each named condition list has a connector of its own below the first.
                    if (node is IVisualScriptNodeMultipleConditions)
                    {
                        foreach (var named in ((IVisualScriptNodeMultipleConditions)node).AdditionalConditions)
                        {
                            // Each named list sits 25 pixels below the one before. With rect.Y at
                            // 100, the main connector is at 105, the first named one at 130 and
                            // the second at 155.
                            connector.Y += 25;
                            d.DrawRectangle(HandleConnectionDrawLogic(node, connector, VisualScriptConnection.Actor, named.Key), Color.DarkGray);
                            d.DrawString(SpriteFont2, named.Key, new Vector2(connector.Right + 5, connector.Y), Color.Black);

                            for (int i = 0; i < named.Value.Count; i++)
                            {
                                // Conditions in a named list draw their curves to that list's
                                // shifted connector.
                                DrawActorCondition(named.Value[i], actor, d, connector);
                            }
                        }
                    }
                }
            }

            // The link in progress is drawn from its connector to the mouse.
            if (connectingFrom != null)
            {
                // Made once with placeholder points. After that, only its points and control
                // points are moved.
                if (connectingCurve == null)
                {
                    connectingCurve = new BezierCurve2D();
                    connectingCurve.AddPoint(mousePos, mousePos);
                    connectingCurve.AddPoint(mousePos, mousePos);
                }

                // Tag1 holds a connector rectangle of the source node. It is set when the link
                // starts, and for a condition it is reset to the output connector every frame.
                var from = (Rectangle)connectingFrom.Tag1;
                var p1 = connectingCurve.Points[0];
                p1.Point = new Vector2(from.Center.X, from.Center.Y);
                // Control points 100 pixels to the side make the curve leave the source to the
                // right and reach the mouse from the left.
                p1.Control = p1.Point + new Vector2(100f, 0);

                var p2 = connectingCurve.Points[1];
                p2.Point = mousePos;
                p2.Control = mousePos - new Vector2(100f, 0);

                connectingCurve.CustomDraw(d);
            }

            // A release anywhere but on another node's connector drops the link in progress.
            if (leftMouseUp)
            {
                // Connectors were already checked earlier in this pass, so a release over a valid
                // target has already reached HandleConnect.
                connectingFrom = null;
            }

            d.End();
        }

        /// <summary>
        /// The curve is created once and cached in cond.Tag, and its endpoints are recomputed on
        /// every call. cond.Tag1 must hold a Rectangle, as AfterDraw sets it to the output
        /// connector, or the cast throws.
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

            // The 10×20 arrow box is placed against the condition's output connector, moved one
            // width to the right, then moved down to centre a line of bc.Thickness. For example, Y
            // 40, Height 20 and Thickness 2 give Y = 40 + (10 − 1) = 49.
            var arrow = new Rectangle(0, 0, 10, 20);
            arrow = RectangleUtil.Center(arrow, CenterPosition.Right, rect);
            arrow.X += arrow.Width;
            arrow.Y = arrow.Y + (arrow.Height / 2 - bc.Thickness / 2);

            var v1 = new Vector2(arrow.X, arrow.Y);
            // The curve ends at the right edge of the actor connector, one line thickness below
            // its top.
            var v2 = new Vector2(actorRect.X + actorRect.Width, actorRect.Y + bc.Thickness);

            var p1 = bc.Points[0];
            p1.Point = v1;
            p1.Control = v1 + new Vector2(100f, 0);

            var p2 = bc.Points[1];
            p2.Point = v2;
            // Subtracting (100, -50) places the end control 100 pixels to the left and 50 pixels
            // lower on screen, so the curve drops into the actor connector.
            p2.Control = v2 - new Vector2(100f, -50f);

            bc.CustomDraw(drawer);
        }

        /// <summary>
        /// Given to the debug manager as a delegate in the constructor; it reports the position
        /// sampled in the last AfterDraw.
        /// </summary>
        private string MousePos()
        {
            return "Mouse Position: " + mousePos;
        }

        /// <summary>
        /// Used for connectors that have no named condition list.
        /// </summary>
        protected Rectangle HandleConnectionDrawLogic(VisualScriptNode node, Rectangle rect, VisualScriptConnection connection)
        {
            return HandleConnectionDrawLogic(node, rect, connection, null);
        }

        /// <summary>
        /// Returns the rectangle to draw for a connector. That is normally rect, but while a link
        /// is open every connector of the source node is drawn at the mouse.
        /// </summary>
        protected Rectangle HandleConnectionDrawLogic(VisualScriptNode node, Rectangle rect, VisualScriptConnection connection, string additional)
        {
            Rectangle result = rect;

            // With no link open, a press on this connector starts a link from this node, stores
            // the connector in Tag1 for the curve and cancels any drag started earlier in this
            // frame.
            if (connectingFrom == null)
            {
                if (leftMousePress && mouseRect.Intersects(rect) && leftMousePress && connectingFrom == null)
                {
                    node.Tag1 = result;
                    manipulating = null;
                    connectingFrom = node;
                    FromConnection = connection;
                    fromAdditional = additional;
                }
            }
            else if (connectingFrom != node)
            {
                // A release over a connector of any other node completes the link. Matching the
                // two connection kinds is left to HandleConnect.
                if (leftMouseUp && rect.Intersects(mouseRect))
                {
                    ToConnection = connection;
                    toAdditional = additional;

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
        /// Matches the two connection kinds in either order. Object with Output adds the value node
        /// to the receiver's Objects. Output with Actor adds the condition to the actor's main
        /// list, or to the named list when a key is set. Other pairs change nothing. The main list
        /// and Objects accept duplicates, while a named list skips a condition it already holds.
        /// The link is cleared at the end.
        /// </summary>
        protected void HandleConnect(VisualScriptNode node)
        {
            var from = connectingFrom;
            var to = node;

            var conn1 = FromConnection;
            var conn2 = ToConnection;

            if (fromAdditional == null)
            {
                // The key can come from either end, and the source's key wins when both ends have
                // one. For example, a drag from a condition's output to an actor's named connector
                // K leaves fromAdditional null, so K is used.
                fromAdditional = toAdditional;
            }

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
                // Only condition nodes draw an Output connector, so this cast matches how
                // AfterDraw hands out connectors.
                var cond = (VisualScriptNode_Condition)from;

                if (conn2 == VisualScriptConnection.Actor)
                {
                    var actor = (VisualScriptNode_Actor)to;

                    if (String.IsNullOrEmpty(fromAdditional))
                    {
                        actor.Conditions.Add(cond);
                    }
                    else
                    {
                        var mcond = (IVisualScriptNodeMultipleConditions)actor;
                        var lcond = mcond.AdditionalConditions[fromAdditional];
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

                    if (String.IsNullOrEmpty(fromAdditional))
                    {
                        actor.Conditions.Add(cond);
                    }
                    else
                    {
                        var mcond = (IVisualScriptNodeMultipleConditions)actor;
                        var lcond = mcond.AdditionalConditions[fromAdditional];
                        if (!lcond.Contains(cond))
                        {
                            lcond.Add(cond);
                        }
                    }
                }
            }

            connectingFrom = null;
        }
    }
}
