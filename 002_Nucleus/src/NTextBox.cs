/*
 * Multi-line text entry drawn as a filled rectangle with a word-wrapped body, a blinking cursor
 * and a vertical scrollbar. The text has two forms: the raw text, edited at CursorPosText, and
 * WrappedText, rebuilt by the Text setter on every assignment, where the cursor is drawn at
 * CursorPositionWrapped. Update sets focus on each left click and, while focused, turns keys that
 * were not down last frame into inserts, deletions or cursor moves. A child NTimer flips
 * cursorVisible through Blink, and CustomDraw shows or hides the scrollbar, shifts the text by the
 * scroll amount and splices the cursor in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus.Rendering;

namespace Nucleus
{
    public class NTextBox : BaseControl, ICustomDrawingSprite
    {
        /// <summary>
        /// Padding added to the top-left of Bounds when drawing; its X is also taken off the wrap
        /// width in the Text setter.
        /// </summary>
        public readonly Vector2 CursorOffset = new Vector2(5, 5);

        /// <summary>
        /// Cursor index into WrappedText used only for drawing; it moves in step with edits and is
        /// clamped to 0..WrappedText.Length in CustomDraw before use.
        /// </summary>
        protected int CursorPositionWrapped;
        /// <summary>
        /// Cursor index into text where characters are inserted and Back deletes; the arrow keys
        /// keep it within 0..Text.Length and edits clamp it first.
        /// </summary>
        protected int CursorPosText;

        public Rectangle Bounds { get; set; }
        public Rectangle? Mask { get; set; }
        public Vector2 Origin { get; set; }

        /// <summary>
        /// Set by Update on every left-button press: true if the press lands inside Bounds, false
        /// otherwise. Only a focused box reads keys, and focus also picks the background colour.
        /// </summary>
        public bool HasFocus { get; set; }

        /// <summary>
        /// Child control whose Tick calls Blink; the constructor sets its Interval to 400.
        /// </summary>
        protected NTimer blinkTimer;

        protected string text;
        /// <summary>
        /// Every assignment re-wraps with a width of Bounds.Width minus CursorOffset.X minus 16,
        /// e.g. 200 - 5 - 16 = 179. Bounds and SpriteFont are read at that moment, so changing
        /// either later has no effect on WrappedText until Text is assigned again.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                WrappedText = StringUtil.WrapString(value, Bounds.Width - CursorOffset.X - 16, SpriteFont);
            }
        }

        /// <summary>
        /// Derived copy of text; only the Text setter writes it.
        /// </summary>
        protected string WrappedText;

        /// <summary>
        /// Toggled by Blink; CustomDraw forces it false while the box is unfocused and has text.
        /// </summary>
        protected bool cursorVisible;

        public SpriteFont SpriteFont;

        /// <summary>
        /// The constructor replaces this default with the height of a single space in the font.
        /// </summary>
        public int CursorSize = 15;

        /// <summary>
        /// Vertical scrollbar on the right; CustomDraw enables and shows it only while the text is
        /// taller than the box, and its LerpFactor sets the scroll offset.
        /// </summary>
        protected NScrollBar Scroll;

        public NTextBox(SpriteFont font, Vector2 position, int width, int height)
        {
            this.Text = "";
            this.SpriteFont = font;
            this.CursorSize = (int)font.MeasureString(" ").Y;
            CursorPositionWrapped = 0;
            CursorPosText = 0;

            Bounds = RectangleUtil.FromVector2(position, width, height);

            blinkTimer = new NTimer();
            blinkTimer.Tick += new SetVoid(Blink);
            blinkTimer.Interval = 400;
            this.AddControl(blinkTimer);

            Mask = Bounds;

            // Created disabled; CustomDraw decides on every draw whether it is enabled and
            // visible.
            Scroll = new NScrollBar(CenterPosition.Right, this, height);
            Scroll.Enabled = false;
            this.AddControl(Scroll);
        }

        public override void Update()
        {
            base.Update();

            // Focus changes only on the frame the button goes down; a click elsewhere clears it,
            // so of several text boxes only the one clicked keeps receiving keys.
            if (Core.Instance.InputManager.IsMouseButtonPress(MouseHandlerButton.LeftButton))
            {
                var mousePos= RectangleUtil.FromVector2(Core.Instance.InputManager.MousePosition, 1, 1);
                if (this.Bounds.Contains(mousePos))
                {
                    this.HasFocus = true;
                }
                else
                {
                    this.HasFocus = false;
                }
            }

            if (HasFocus)
            {
                // A key acts once, on the first frame it is in the current set but not the last
                // one, so holding A for 30 frames inserts a single a; there is no key repeat.
                var pressedKeys = Core.Instance.InputManager.GetCurrentPressedKeys();
                var lastPressedKeys = Core.Instance.InputManager.GetLastPressedKeys();

                // Shift state is read once per frame and applies to every key handled in this
                // pass.
                var shiftDown = Core.Instance.InputManager.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftShift) || Core.Instance.InputManager.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightShift);

                for (int i = 0; i < pressedKeys.Length; i++)
                {
                    Keys key = pressedKeys[i];
                    // Shift keys themselves are never typed; they only change other keys.
                    if (!lastPressedKeys.Contains(key) && key != Keys.LeftShift && key != Keys.RightShift)
                    {
                        // Alt, Control, Windows, Escape and Tab are skipped without ending the
                        // loop.
                        if (key == Keys.LeftAlt || key == Keys.RightAlt || key == Keys.LeftControl || key == Keys.RightControl || key == Keys.LeftWindows ||
                            key == Keys.RightWindows || key == Keys.Escape || key == Keys.Tab)
                        {
                            continue;
                        }

                        //Hack so capslock doesnt work
                        if (key == Keys.CapsLock)
                        {
                            // Returning ends Update, so any other new keys later in this frame's
                            // array are dropped as well.
                            return;
                        }
                        //End hack

                        string keyText = key.ToString().ToLower();

                        // keyText starts as the lower-cased key name, e.g. a for Keys.A, d5 for
                        // Keys.D5 and f5 for Keys.F5; the branches below either replace it with
                        // the character to type or skip the key.
                        if (key == Keys.Space)
                        {
                            keyText = " ";
                        }
                        else if (key == Keys.Left)
                        {
                            // Arrow keys move both cursor indexes, and stop at the ends of the
                            // text.
                            if (CursorPosText > 0)
                            {
                                // Both indexes step by one together; the wrapped index is clamped
                                // again at draw time.
                                CursorPosText--;
                                CursorPositionWrapped--;
                            }
                            continue;
                        }
                        else if (key == Keys.Right)
                        {
                            if (CursorPosText < Text.Length)
                            {
                                CursorPosText++;
                                CursorPositionWrapped++;
                            }
                            continue;
                        }
                        else if (key == Keys.Up || key == Keys.Down)
                        {
                            // Up and Down do nothing; there is no vertical cursor movement.
                            continue;
                        }
                        else if (key == Keys.Back)
                        {
                            // At the start of the text there is nothing before the cursor to
                            // delete.
                            if ((CursorPosText - 1) < 0)
                            {
                                continue;
                            }
                            // Removes the character just before the cursor: for abc with the
                            // cursor at 2 the text becomes ac and the cursor 1. Assigning Text
                            // re-wraps before the cursors move.
                            CursorPosText = IntUtil.Clamp(CursorPosText, 0, text.Length);
                            Text = text.Remove(CursorPosText - 1, 1);
                            CursorPosText--;
                            CursorPositionWrapped--;

                            continue;
                        }
                        else if (key == Keys.OemPeriod)
                        {
                            if (shiftDown)
                            {
                                keyText = ">";
                            }
                            else
                            {
                                keyText = ".";
                            }
                        }
                        else if (key == Keys.OemComma)
                        {
                            if (shiftDown)
                            {
                                keyText = "<";
                            }
                            else
                            {
                                keyText = ",";
                            }
                        }
                        else if (key == Keys.OemPipe)
                        {
                            if (shiftDown)
                            {
                                keyText = "|";
                            }
                            else
                            {
                                keyText = "\\";
                            }
                        }
                        else if (key == Keys.OemQuestion)
                        {
                            if (shiftDown)
                            {
                                keyText = "?";
                            }
                            else
                            {
                                keyText = "/";
                            }
                        }
                        else if (key >= Keys.D0 && key <= Keys.D9)
                        {
                            // Digit names are d0 to d9, so the second character is the digit
                            // itself, e.g. d5 gives 5.
                            keyText = keyText[1].ToString();

                            if (shiftDown)
                            {
                              

                                if (keyText == "1")
                                {
                                    keyText = "!";
                                }
                                else if (keyText == "2")
                                {
                                    keyText = "@";
                                }
                                else if (keyText == "3")
                                {
                                    keyText = "#";
                                }
                                else if (keyText == "4")
                                {
                                    keyText = "$";
                                }
                                else if (keyText == "5")
                                {
                                    keyText = "%";
                                }
                                else if (keyText == "6")
                                {
                                    keyText = "^";
                                }
                                else if (keyText == "7")
                                {
                                    keyText = "&";
                                }
                                else if (keyText == "8")
                                {
                                    keyText = "*";
                                }
                                else if (keyText == "9")
                                {
                                    keyText = "(";
                                }
                                else if (keyText == "0")
                                {
                                    keyText = ")";
                                }
                            }
                        }
                        else if (key == Keys.OemMinus)
                        {
                            if (shiftDown)
                            {
                                keyText = "_";
                            }
                            else
                            {
                                keyText = "-";
                            }
                        }
                        else if (key == Keys.OemPlus)
                        {
                            if (shiftDown)
                            {
                                keyText = "+";
                            }
                            else
                            {
                                keyText = "=";
                            }
                        }
                        else if (key == Keys.Enter)
                        {
                            // Enter inserts a newline character into the text.
                            keyText = "\n";
                        }
                        else if (keyText.Length > 1 && keyText.StartsWith("f"))
                        {
                            // Function keys have names like f1 and f12 and are skipped; Keys.F
                            // alone gives the one-letter f and is typed.
                            continue;
                        }
                        else if (key == Keys.OemOpenBrackets)
                        {
                            if (shiftDown)
                            {
                                keyText = "{";
                            }
                            else
                            {
                                keyText = "[";
                            }
                        }
                        else if (key == Keys.OemCloseBrackets)
                        {
                            if (shiftDown)
                            {
                                keyText = "}";
                            }
                            else
                            {
                                keyText = "]";
                            }
                        }
                        else if (key == Keys.OemQuotes)
                        {
                            if (shiftDown)
                            {
                                keyText = '"'.ToString();
                            }
                            else
                            {
                                keyText = "'";
                            }
                        }
                        else if (key == Keys.OemSemicolon)
                        {
                            if (shiftDown)
                            {
                                keyText = ':'.ToString();
                            }
                            else
                            {
                                keyText = ";";
                            }
                        }
                        else if (key == Keys.OemTilde)
                        {
                            if (shiftDown)
                            {
                                keyText = "~";
                            }
                            else
                            {
                                keyText = "`";
                            }
                        }
                        // Keys with no character of their own (Delete, Home, the numpad...) type
                        // nothing.
                        else if (keyText.Length > 1)
                        {
                            continue;
                        }

                        // Upper-casing changes only letters; mapped symbols such as ! pass through
                        // unchanged, and Caps Lock never affects case.
                        if (shiftDown)
                        {
                            keyText = keyText.ToUpper();
                        }
                        
                        //Apply new and improved cursor positions.
                        var oldTextLength = WrappedText.Length;

                       // Insertion splices keyText between the text before and after the cursor:
                       // with helo, cursor 3 and key l, t is hel, the result is hello and the
                       // cursor moves to 4.
                       CursorPosText = IntUtil.Clamp(CursorPosText, 0, Text.Length);
                       var t = Text.Remove(CursorPosText, Text.Length - CursorPosText);
                       var finalString = t + keyText;
                       if (CursorPosText != Text.Length)
                       {
                           finalString += Text.Remove(0, CursorPosText);
                       }

                       Text = finalString;

                       // The wrapped cursor moves by how much the wrapped text grew, so
                       // wrap-inserted characters are counted.
                       oldTextLength = WrappedText.Length - oldTextLength;
                       // oldTextLength now holds the growth, e.g. WrappedText going from 20 to 22
                       // characters moves the wrapped cursor by 2.
                       CursorPositionWrapped += oldTextLength;

                       // Every keyText that reaches this point is one character long, so the text
                       // cursor moves by one.
                       CursorPosText += keyText.Length;
                    }
                }
            }
        }

        private void Blink()
        {
            // Called on each blinkTimer tick; the new value takes effect on the next draw.
            cursorVisible = !cursorVisible;
        }

        public void CustomDraw(IDrawer2D drawer)
        {
            if (HasFocus)
            {
                // Focused boxes are filled white, unfocused ones light grey.
                drawer.DrawRectangle(Bounds, Color.White);
            }
            else
            {
                drawer.DrawRectangle(Bounds, new Color(200, 200, 200));
            }

            var size=Vector2.Zero;
            float yScroll = 0;

            if (!String.IsNullOrEmpty(WrappedText))
            {
                size = SpriteFont.MeasureString(WrappedText);

                if (size.Y > Bounds.Height)
                {
                    // When the text overflows, the scrollbar is shown either way but only enabled
                    // while the box is focused.
                    if (HasFocus)
                    {
                        Scroll.Enabled = true;
                        Scroll.Visible = true;
                    }
                    else
                    {
                        Scroll.Enabled = false;
                        Scroll.Visible = true;
                    }
                    // UpdateMaxSize receives the full wrapped-text height in pixels, truncated to
                    // int.
                    Scroll.UpdateMaxSize((int)size.Y);
                }
                else
                {
                    Scroll.Enabled = false;
                    Scroll.Visible = false;
                }

                // Overflow height times the scrollbar's LerpFactor gives the upward shift: text
                // 300 high in a 200 box with LerpFactor 0.5 is drawn 50 pixels higher.
                var diff = size.Y - Bounds.Height;
                yScroll=diff*Scroll.LerpFactor;

                if (!HasFocus)
                {
                    // Blink keeps toggling while unfocused, so the flag is forced off on every
                    // draw.
                    cursorVisible = false;
                }

                // Clamped because Left, Right and Back move this index by one without checking
                // WrappedText.
                CursorPositionWrapped = IntUtil.Clamp(CursorPositionWrapped, 0, WrappedText.Length);
                // A space stands in for the bar in the off phase, so a character is spliced in at
                // the cursor either way.
                var cursorAddon = (cursorVisible) ? "|" : " ";
                // Splice: for WrappedText abc and cursor 1 the drawn string is a|bc.
                var t = WrappedText.Remove(CursorPositionWrapped, WrappedText.Length - CursorPositionWrapped) + cursorAddon;
                if (CursorPositionWrapped != WrappedText.Length)
                {
                    t += WrappedText.Remove(0, CursorPositionWrapped);
                }

                drawer.DrawString(SpriteFont, t, CursorOffset-new Vector2(0,yScroll) + new Vector2(Bounds.X, Bounds.Y), Color.Black);
           
            }
            else
            {
                // With no text there is nothing to scroll; yScroll stays 0 and only the cursor is
                // drawn, at the first character position.
                Scroll.Enabled = false;
                Scroll.Visible = false;

                
                if (HasFocus)
                {
                    var cursorAddon = (cursorVisible) ? "|" : " ";
                    drawer.DrawString(SpriteFont, cursorAddon, CursorOffset - new Vector2(0, yScroll) + new Vector2(Bounds.X, Bounds.Y), Color.Black);
                }
            }
        }
    }
}
