/*
 * Exercises the engine's UI controls through a shared EngineFixture. Each test builds controls
 * inside the core that WithCore hands over and adds them to the core's ControlManager. It then
 * drives them with simulated frames, touches, taps, key states or a mouse click set by reflection.
 * Results are read back from control properties, from handlers that append to local lists, and, in
 * the drawing tests, from back buffer pixels. The expected coordinates of most scaled controls are
 * screen pixels, and the assertions' arithmetic treats UIControl.GlobalScale as 2 on an 800 by 480
 * screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The xUnit collection runs these tests one at a time with the others in the Engine
    /// collection. That matters because they share one engine and its static state, such as the
    /// static font place.
    /// </summary>
    [Collection("Engine")]
    public class UIControlTests
    {
        /// <summary>
        /// One fixture is shared by every test in the collection, and the tests reach the core only
        /// through its WithCore callback.
        /// </summary>
        private readonly EngineFixture fx;

        public UIControlTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void LabelSizeFollowsTextWrappingAndFixedWidthInBothFontKinds()
        {
            fx.WithCore(core =>
            {
                // The same asset name is loaded once as the engine's NucleusFont and once as a
                // MonoGame SpriteFont, so every check in the loop holds for both font kinds.
                var nucleus = core.ContentManager.Load<NucleusFont>("fonts/nFont18");
                var sprite = core.ContentManager.Load<SpriteFont>("fonts/nFont18");
                foreach (object font in new object[] { nucleus, sprite })
                {
                    var label = new LabelControl { Font = font, Text = "one two three" };
                    // The unwrapped width and height of the three-word line are the reference for
                    // every later size check.
                    float lineWidth = label.Width, lineHeight = label.Height;
                    Assert.True(lineWidth > 0 && lineHeight > 0);

                    // A shorter text shrinks the label, because its width follows the text unless
                    // it is fixed.
                    label.Text = "one";
                    Assert.True(label.Width < lineWidth);

                    label.Text = "one two three";
                    label.IsMultiline = true;
                    // Sixty percent of the one-line width cannot hold all three words, so wrapping
                    // needs at least two lines. The label keeps the width it was given and grows
                    // in height, with one pixel of slack for rounding.
                    label.Width = lineWidth * 0.6f;
                    label.Update();
                    Assert.Equal(lineWidth * 0.6f, label.Width, 3);
                    Assert.True(label.Height >= 2 * lineHeight - 1);

                    label.IsMultiline = false;
                    // With a fixed width the label stays 10 wide even though the text is wider,
                    // and its height goes back to one line because multiline is off.
                    label.IsFixedWidth = true;
                    label.Width = 10;
                    label.Update();
                    Assert.Equal(10, label.Width);
                    Assert.Equal(lineHeight, label.Height);
                }
                // An empty string still measures one line high with zero width, and each newline
                // adds another line.
                Assert.Equal(new Vector2(0, nucleus.LineHeight), nucleus.MeasureString(""));
                Assert.Equal(2 * nucleus.LineHeight, nucleus.MeasureString("a\nb").Y);
            });
        }

        [Fact]
        public void StaticFontPlaceGivesNewControlsTheNamedFontKind()
        {
            fx.WithCore(core =>
            {
                // The font place is static, so it affects every LabelControl created afterwards.
                // The type argument alone decides which font class new labels get from the same
                // asset.
                UIControl.SetStaticFontPlace<NucleusFont>("fonts\\nFont18");
                Assert.IsType<NucleusFont>(new LabelControl().Font);
                UIControl.SetStaticFontPlace<SpriteFont>("fonts\\nFont18");
                Assert.IsType<SpriteFont>(new LabelControl().Font);
            });
        }

        [Fact]
        public void ButtonFiresOnClickOnPressAndOnReleaseOnlyWhenReleasedInside()
        {
            fx.WithCore(core =>
            {
                // At a scale of 2, the 50 by 20 button at (50,50) covers screen x 100 to 200 and y
                // 100 to 140. The touches at (110,110) and (150,120) land inside it, and (400,400)
                // does not.
                var button = new ButtonControl(50, 20) { Origin = new Vector2(50, 50), KeepSelected = true };
                int clicks = 0, releases = 0;
                button.OnClick.Add(b => clicks++);
                button.OnRelease.Add(b => releases++);
                core.ControlManager.AddControl(button);
                EngineFixture.Frame(core);

                EngineFixture.Touched(core, TouchLocationState.Pressed, new Vector2(110, 110));
                Assert.Equal(1, clicks);
                // IsPress reports the ongoing press, while IsPressed is true on its first read and
                // false on the next.
                Assert.True(button.IsPress);
                Assert.True(button.IsPressed);
                Assert.False(button.IsPressed);

                // Moving off the button before lifting cancels the release: OnRelease does not
                // fire, the press ends, and the button is not selected.
                EngineFixture.Touched(core, TouchLocationState.Moved, new Vector2(400, 400));
                EngineFixture.Touched(core, TouchLocationState.Released, new Vector2(400, 400));
                Assert.Equal(0, releases);
                Assert.False(button.IsPress);
                Assert.False(button.Selected);

                // A tap inside fires OnClick a second time and OnRelease once, and KeepSelected
                // leaves the button selected afterwards.
                EngineFixture.Tap(core, new Vector2(150, 120));
                Assert.Equal(2, clicks);
                Assert.Equal(1, releases);
                Assert.True(button.Selected);
            });
        }

        /// <summary>
        /// A left click at the spot as Mouse.GetState reports it to the input manager (released,
        /// then pressed), then the frame that sees it.
        /// </summary>
        private static void Click(Core core, Vector2 at)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // A default MouseState has every button released, so this field and the next together
            // form a fresh press of the left button only.
            typeof(InputManager).GetField("previousMouseState", flags).SetValue(core.InputManager, new MouseState());
            // The coordinates are truncated to integers, since MouseState holds ints.
            typeof(InputManager).GetField("currentMouseState", flags).SetValue(core.InputManager, new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            typeof(InputManager).GetField("mousePosition", flags).SetValue(core.InputManager, at);
            EngineFixture.Frame(core);
        }

        [Fact]
        public void NButtonRaisesOnClickOnEachClickInsideIt()
        {
            fx.WithCore(core =>
            {
                // NButton is checked in raw screen pixels. (60,60) and (140,80) fall inside the
                // 100 by 40 rectangle at (50,50) only without scaling, and (300,300) misses it
                // either way.
                var button = core.ControlManager.AddControl(new NButton(core.ContentManager.Load<SpriteFont>("fonts/nFont18"), new Vector2(50, 50), 100, 40));
                int clicks = 0;
                button.OnClick += () => clicks++;
                EngineFixture.Frame(core);

                Click(core, new Vector2(300, 300));
                Click(core, new Vector2(60, 60));
                Assert.Equal(1, clicks);
                Click(core, new Vector2(140, 80));
                Assert.Equal(2, clicks);
            });
        }

        [Fact]
        public void CollisionZoneReportsDragsRepeatsAndTouchesOutside()
        {
            fx.WithCore(core =>
            {
                // At a scale of 2 the panel covers screen x 100 to 300 and y 100 to 200, so
                // (120,130) is inside and (600,400) is outside.
                var panel = new BackgroundControl { Origin = new Vector2(50, 50), Width = 100, Height = 50 };
                core.ControlManager.AddControl(panel);
                var events = new List<string>();
                // With RepeatPressEvent set, OnPress fires again on later reads of the same touch,
                // not only when it begins.
                panel.Collision.RepeatPressEvent = true;
                panel.Collision.OnPress += z => events.Add("press");
                panel.Collision.OnOutsideDown += z => events.Add("outside");
                // The start event carries the touch's offset from the panel's top left in screen
                // pixels: 120 - 100 = 20 and 130 - 100 = 30. Deltas carry the move since the last
                // position: 125 - 120 = 5 and 128 - 130 = -2.
                panel.Collision.OnDragStarted += (s, e) => events.Add("start " + e.HorizontalChange + "," + e.VerticalChange);
                panel.Collision.OnDragDelta += (s, e) => events.Add("delta " + e.HorizontalChange + "," + e.VerticalChange);
                panel.Collision.OnDragCompleted += (s, e) => events.Add("done");
                EngineFixture.Frame(core);

                EngineFixture.Touched(core, TouchLocationState.Pressed, new Vector2(120, 130));
                EngineFixture.Touched(core, TouchLocationState.Moved, new Vector2(125, 128));
                EngineFixture.Touched(core, TouchLocationState.Released, new Vector2(125, 128));
                // MonoGame reports a held touch as Moved on the next read, hence the extra presses.
                Assert.Equal(new[] { "press", "start 20,30" }, events.Take(2));
                Assert.Contains("delta 5,-2", events);
                Assert.True(events.Count(e => e == "press") >= 3);
                Assert.Equal("done", events.Last());

                events.Clear();
                // A press outside raises only OnOutsideDown, with no press or drag events.
                EngineFixture.Touched(core, TouchLocationState.Pressed, new Vector2(600, 400));
                Assert.Equal(new[] { "outside" }, events);
                EngineFixture.Touched(core, TouchLocationState.Released, new Vector2(600, 400));

                events.Clear();
                // After RemoveAllEvents, neither the outside press nor the drag inside reaches any
                // handler registered above.
                panel.Collision.RemoveAllEvents();
                EngineFixture.Touched(core, TouchLocationState.Pressed, new Vector2(600, 400));
                EngineFixture.Touched(core, TouchLocationState.Released, new Vector2(600, 400));
                EngineFixture.Touched(core, TouchLocationState.Pressed, new Vector2(120, 130));
                EngineFixture.Touched(core, TouchLocationState.Moved, new Vector2(125, 128));
                EngineFixture.Touched(core, TouchLocationState.Released, new Vector2(125, 128));
                Assert.Empty(events);
            });
        }

        [Fact]
        public void ScrollContainerStacksItemsScrollsWithinRangeAndMasksWhatIsOutside()
        {
            fx.WithCore(core =>
            {
                // At a scale of 2 the 150 by 60 view covers screen x 100 to 400 and y 100 to 220,
                // the rectangle that Mask is expected to equal.
                var scroll = new ScrollContainerControl { Origin = new Vector2(50, 50), Width = 150, Height = 60 };
                core.ControlManager.AddControl(scroll);
                // AddNewItem stacks items with no gap. Four items 40 high get tops 0, 40, 80 and
                // 120, and the container height becomes 160.
                var items = Enumerable.Range(0, 4).Select(i => scroll.AddNewItem(new BackgroundControl { Width = 100, Height = 40 })).ToList();
                Assert.Equal(new float[] { 0, 40, 80, 120 }, items.Select(i => i.Top));
                Assert.Equal(160, scroll.ContainerHeight);
                EngineFixture.Frame(core);
                // After a frame, only items overlapping the 60-high view are visible: the item at
                // top 0 is, and the one at 120 is not.
                Assert.True(items[0].IsVisible);
                Assert.False(items[3].IsVisible);

                EngineFixture.Touched(core, TouchLocationState.Pressed, new Vector2(150, 200));
                // Dragging up by 30 screen pixels scrolls the content to -30.
                EngineFixture.Touched(core, TouchLocationState.Moved, new Vector2(150, 170));
                Assert.Equal(-30, scroll.VerticalScroll);
                // The later move down to y 220 is expected to leave the scroll unchanged.
                EngineFixture.Touched(core, TouchLocationState.Moved, new Vector2(150, 220));
                Assert.Equal(-30, scroll.VerticalScroll);
                EngineFixture.Touched(core, TouchLocationState.Released, new Vector2(150, 220));
                Assert.Equal(new Rectangle(100, 100, 300, 120), scroll.Mask);

                // Clear empties the container and resets its height, so the next item starts at
                // top 0 again.
                scroll.Clear();
                Assert.Equal(0, scroll.ContainerHeight);
                Assert.Equal(0, scroll.AddNewItem(new BackgroundControl { Width = 10, Height = 10 }).Top);
            });
        }

        [Fact]
        public void ScrollContainerClearedStartsAtTheTopAndGridLinesKeepOneLevel()
        {
            fx.WithCore(core =>
            {
                var scroll = new ScrollContainerControl { Origin = new Vector2(50, 50), Width = 150, Height = 60 };
                core.ControlManager.AddControl(scroll);
                for (int i = 0; i < 4; i++) scroll.AddNewItem(new BackgroundControl { Width = 100, Height = 40 });
                EngineFixture.Frame(core);
                EngineFixture.Touched(core, TouchLocationState.Pressed, new Vector2(150, 200));
                EngineFixture.Touched(core, TouchLocationState.Moved, new Vector2(150, 170));
                EngineFixture.Touched(core, TouchLocationState.Released, new Vector2(150, 170));
                Assert.Equal(-30, scroll.VerticalScroll);
                // Clear also returns the scroll offset to 0.
                scroll.Clear();
                Assert.Equal(0, scroll.VerticalScroll);

                // Rows of three items, then columns of three: a row shares its Top, a column its Left.
                scroll.MaxCols = 3;
                var rows = Enumerable.Range(0, 6).Select(i => scroll.AddNewItem(new BackgroundControl { Width = 30, Height = 20 })).ToList();
                Assert.Equal(new float[] { 0, 0, 0, 20, 20, 20 }, rows.Select(i => i.Top));
                scroll.Clear();
                scroll.MaxCols = 0;
                // With MaxCols back at 0 and MaxRows at 3, six 30-wide items fill two columns, and
                // the second column starts at left 30.
                scroll.MaxRows = 3;
                var cols = Enumerable.Range(0, 6).Select(i => scroll.AddNewItem(new BackgroundControl { Width = 30, Height = 20 })).ToList();
                Assert.Equal(new float[] { 0, 0, 0, 30, 30, 30 }, cols.Select(i => i.Left));
            });
        }

        [Fact]
        public void TextControlWrapsItsLabelToItsWidth()
        {
            fx.WithCore(core =>
            {
                // The TextControl sets its inner label's width. At a scale of 2 the expected width
                // is 60 × 2 - (10 + 10 × 2) = 90.
                var text = new TextControl { Origin = new Vector2(10, 10), Height = 100 };
                core.ControlManager.AddControl(text);
                text.Label.Font = core.ContentManager.Load<NucleusFont>("fonts/nFont12");
                text.IsMultiline = true;
                text.Width = 60;
                // Twenty words cannot fit in that width, so the label must wrap to more than three
                // lines of that font.
                text.Text = string.Join(" ", Enumerable.Repeat("word", 20));
                // Color is set as a six-digit hex string. The label gets opaque red, and the
                // property reads back in eight-digit form with FF alpha first.
                text.Color = "#FF0000";
                Assert.Equal(60 * UIControl.GlobalScale.X - (10 + 10 * UIControl.GlobalScale.X), text.Label.Width);
                Assert.True(text.Label.Height > 3 * core.ContentManager.Load<NucleusFont>("fonts/nFont12").LineHeight);
                Assert.Equal(Color.Red, text.Label.Color);
                Assert.Equal("#FFFF0000", text.Color);
            });
        }

        [Fact]
        public void ListBoxSelectsTheTappedItemOnly()
        {
            fx.WithCore(core =>
            {
                // At a scale of 2 the list starts at screen y 100. The tap treats each item as 36
                // screen pixels high, so y = 100 + 36 + 18 is the middle of the second item.
                var list = new ListBoxControl { Origin = new Vector2(50, 50), Width = 150, Height = 60 };
                core.ControlManager.AddControl(list);
                var items = Enumerable.Range(0, 3).Select(i => list.AddItem(new ListBoxItem { Value = i })).ToList();
                var chosen = new List<object>();
                list.Select.Add(item => chosen.Add(item.Value));
                // The first item starts selected so the test can check that tapping another item
                // clears it.
                items[0].Selected = true;
                EngineFixture.Frame(core);

                EngineFixture.Tap(core, new Vector2(110, 100 + 36 + 18));

                Assert.Same(items[1], list.SelectedItem);
                Assert.Equal(new object[] { 1 }, chosen);
                Assert.Equal(new[] { false, true, false }, list.Items.Select(i => i.Selected));
                // Items take the list's width less 10 + 10 × GlobalScale, which is 120 at a scale
                // of 2.
                Assert.Equal(150 - 10 - 10 * UIControl.GlobalScale.X, items[0].Width);
            });
        }

        [Fact]
        public void ProgressBarAndStatusBarFillToTheirValue()
        {
            fx.WithCore(core =>
            {
                // At a scale of 2 the bar covers screen x 20 to 220 and y 20 to 40. With Value 25,
                // the row at y 30 is a quarter red (50 pixels) and three quarters blue (150).
                var bar = new ProgressBarControl { Origin = new Vector2(10, 10), Width = 100, Height = 10, Value = 25, BackColor = Color.Blue, ShineColor = Color.Red };
                core.ControlManager.AddControl(bar);
                var status = new StatusBarControl { Origin = new Vector2(10, 100) };
                core.ControlManager.AddControl(status);
                // Solid textures give exact colours to count. The transparent background does not
                // hide the lime HP fill.
                status.BackgroundTexture = EngineFixture.Solid(core.GraphicsDevice, Color.Transparent);
                status.HPControl.HPTexture = EngineFixture.Solid(core.GraphicsDevice, Color.Lime);
                status.HP = 50;
                EngineFixture.Frame(core);

                var pixels = EngineFixture.BackBuffer(core);
                Assert.Equal(50, EngineFixture.Count(pixels, new Rectangle(20, 30, 200, 1), c => c == Color.Red));
                Assert.Equal(150, EngineFixture.Count(pixels, new Rectangle(20, 30, 200, 1), c => c == Color.Blue));
                var hp = status.HPControl.Bounds;
                int filled = EngineFixture.Count(pixels, new Rectangle(hp.X, hp.Center.Y, hp.Width, 1), c => c == Color.Lime);
                // HP 50 fills half the HP control's width, with one pixel of slack either way for
                // rounding.
                Assert.InRange(filled, hp.Width / 2 - 1, hp.Width / 2 + 1);
            });
        }

        [Fact]
        public void BackgroundControlTakesItsSizeFromTheTextureUnlessGiven()
        {
            fx.WithCore(core =>
            {
                var natural = new BackgroundControl("textures/ui/scroll");
                // With no size given, the texture's own size is used, treated here as 64 by 64.
                Assert.Equal(new Vector2(64, 64), natural.CurrentSize);
                // A size of 0 follows the texture's aspect ratio: 128 wide gives 128 high for this
                // square texture, and 32 high gives 32 wide.
                var wide = new BackgroundControl("textures/ui/scroll", 128, 0);
                Assert.Equal(new Vector2(128, 128), wide.CurrentSize);
                var tall = new BackgroundControl("textures/ui/scroll", 0, 32);
                Assert.Equal(new Vector2(32, 32), tall.CurrentSize);
                // Setting TextureName to null drops the loaded texture too.
                tall.TextureName = null;
                Assert.Null(tall.BackgroundTexture);

                // The action buttons' background loads again with their content.
                var actions = new ActionGroupControl("textures\\ui\\gameplay\\actionbuttons\\designChip");
                // Loading content twice must still leave the background texture set.
                actions.LoadContent();
                actions.LoadContent();
                Assert.NotNull(actions.BackgroundTexture);
            });
        }

        private class ShownTextBox : NTextBox
        {
            public ShownTextBox(SpriteFont font, Vector2 position, int width, int height)
                : base(font, position, width, height)
            {
            }

            /// <summary>
            /// The wrapped text with the cursor where CustomDraw puts it.
            /// </summary>
            public string Shown
            {
                // The bar marks the cursor's place in the string so asserts can see it, including
                // across the line breaks that wrapping adds.
                get { return WrappedText.Insert(CursorPositionWrapped, "|"); }
            }
        }

        [Fact]
        public void TextBoxTypesKeysAtTheCursor()
        {
            fx.WithCore(core =>
            {
                // HasFocus is set at creation, so key input reaches this box without a click.
                var box = new ShownTextBox(core.ContentManager.Load<SpriteFont>("fonts/nFont18"), new Vector2(200, 150), 100, 100) { HasFocus = true };
                core.ControlManager.AddControl(box);
                // Half a second blinks the cursor on: an empty box draws it inside its bounds.
                EngineFixture.Frame(core, 0.5);
                Assert.True(EngineFixture.Count(EngineFixture.BackBuffer(core), new Rectangle(200, 150, 30, 40), c => c == Color.Black) > 5);

                // Each key set is held for two frames and then released for one. A key repeated in
                // the next call, such as Left twice, therefore counts as a new press.
                void Type(params Keys[] keys)
                {
                    EngineFixture.SetKeys(keys);
                    EngineFixture.Frame(core);
                    EngineFixture.Frame(core);
                    EngineFixture.SetKeys();
                    EngineFixture.Frame(core);
                }
                // Traced: A gives "a"; Shift+B gives "aB"; Left puts the cursor before B; 1 gives
                // "a1B"; Space then Back add and remove a space; Shift+OemQuestion types "?"; Tab
                // types nothing while C adds "c". The result is "a1?cB".
                foreach (var keys in new[] { new[] { Keys.A }, new[] { Keys.LeftShift, Keys.B }, new[] { Keys.Left }, new[] { Keys.D1 }, new[] { Keys.Space }, new[] { Keys.Back }, new[] { Keys.LeftShift, Keys.OemQuestion }, new[] { Keys.Tab, Keys.C } })
                    Type(keys);
                Assert.Equal("a1?cB", box.Text);
                // Keys without a character type nothing.
                foreach (var key in new[] { Keys.Delete, Keys.Home, Keys.NumPad1 })
                    Type(key);
                Assert.Equal("a1?cB", box.Text);

                // Typing in wrapped text keeps the cursor just after the typed key.
                box.Text = "aaaa bbbb cccc";
                // The expected result puts the 2 at index 4, where the cursor stood after typing
                // c.
                Type(Keys.D2);
                Assert.Equal("aaaa2 bbbb cccc", box.Text);
                Assert.StartsWith("aaaa2|", box.Shown);
                // In a box 100 wide the three words wrap, so the shown text holds a line break.
                Assert.Contains("\n", box.Shown);

                // The arrows stop at the ends of the text.
                box.Text = "xy";
                // Traced: the seven Lefts stop at index 0; Right moves to 1 and Z gives "xzy";
                // three Rights stop at the end; Left moves before y; W gives "xzwy".
                foreach (var key in new[] { Keys.Left, Keys.Left, Keys.Left, Keys.Left, Keys.Left, Keys.Left, Keys.Left, Keys.Right, Keys.Z, Keys.Right, Keys.Right, Keys.Right, Keys.Left, Keys.W })
                    Type(key);
                Assert.Equal("xzwy", box.Text);
            });
        }

        [Fact]
        public void DialogBoxPagesItsTextTwoLinesAtATimeAndEndsOnTheLastPage()
        {
            fx.WithCore(core =>
            {
                var dialog = new DialogBoxControl("textures\\ui\\gameplay\\dialogbox\\picturebox", "textures\\ui\\gameplay\\dialogbox\\picturebox_back") { Origin = new Vector2(0, 100) };
                core.ControlManager.AddControl(dialog);
                var pages = new List<string>();
                var ended = new List<object>();
                dialog.ClickEvent.Add(item => pages.Add(item.Text));
                dialog.EndTextEvent.Add(item => ended.Add(item.Tag));
                // The three lines are split into two-line pages, each line keeping its newline:
                // "first\nsecond\n" and "third\n". "done" is the tag passed to EndTextEvent, and
                // AddText shows and enables the dialog.
                dialog.AddText(new DialogueBoxText { Text = "first\nsecond\nthird" }, "done");
                Assert.True(dialog.Visible && dialog.Enabled);
                Assert.Equal(2, dialog.TextList.Count);
                EngineFixture.Frame(core);

                // Each tap reports the page that was showing and moves to the next. The tap on the
                // last page raises EndTextEvent and hides the dialog.
                EngineFixture.Tap(core, new Vector2(400, 250));
                Assert.Equal("third\n", dialog.TextItem.Text);
                EngineFixture.Tap(core, new Vector2(400, 250));

                Assert.Equal(new[] { "first\nsecond\n", "third\n" }, pages);
                Assert.Equal(new object[] { "done" }, ended);
                Assert.False(dialog.Visible);
            });
        }

        [Fact]
        public void DialogResponsesReportTheTappedAnswerAndHide()
        {
            fx.WithCore(core =>
            {
                var box = new DialogBoxResponseControl("textures\\ui\\gameplay\\dialogbox\\responsescreen", "textures\\ui\\gameplay\\dialogbox\\responseanswer");
                core.ControlManager.AddControl(box);
                DialogueBoxResponses Answers(params string[] texts)
                {
                    var answers = new DialogueBoxResponses();
                    foreach (var text in texts) answers.Add(text, new DialogueBoxResponse { Text = text });
                    return answers;
                }
                var chosen = new List<string>();
                box.OnClick.Add(r => chosen.Add(r.Text));
                // A handler may ask again with new answers.
                box.OnClick.Add(r => { if (r.Text == "no") box.AddRange(Answers("why")); });
                // The expectations treat the second AddRange as replacing the first set of
                // answers.
                box.AddRange(Answers("earlier", "answers"));
                box.AddRange(Answers("yes", "no", "maybe"));
                Assert.True(box.Visible);
                EngineFixture.Frame(core);

                // The handlers run in the order added: the answer is recorded, then "no" brings a
                // new set holding "why", so the box stays visible.
                EngineFixture.Tap(core, new Vector2(400, 240));
                Assert.Equal(new[] { "no" }, chosen);
                Assert.True(box.Visible);
                // Choosing "why" adds nothing new, so the response list empties and the box hides.
                EngineFixture.Tap(core, new Vector2(400, 110));

                Assert.Equal(new[] { "no", "why" }, chosen);
                Assert.Empty(box.ResponseList);
                Assert.False(box.Visible);
            });
        }

        /// <summary>
        /// Removes itself from its parent and optionally adds another control while the parent is
        /// updating its children, so a test can change the tree in the middle of a pass.
        /// </summary>
        private class Child : BaseControl
        {
            /// <summary>
            /// Control added to the parent during Update; when null, nothing is added.
            /// </summary>
            public IControl AddOnUpdate;

            public override void Update()
            {
                base.Update();
                ParentControl.RemoveControl(this);
                if (AddOnUpdate != null) ParentControl.AddControl(AddOnUpdate);
            }
        }

        [Fact]
        public void ChildrenAddedOrRemovedDuringAPassChangeTheTreeAfterIt()
        {
            fx.WithCore(core =>
            {
                var parent = new BaseControl("parent");
                core.ControlManager.AddControl(parent);
                var late = new BaseControl("late");
                var child = parent.AddControl(new Child { ID = "child", AddOnUpdate = late });
                // AddControl loads the child at once and sets its parent.
                Assert.True(child.Loaded);
                Assert.Same(parent, child.ParentControl);

                // One update pass runs Child.Update, and both its removal and its addition are in
                // effect after the pass.
                core.Update(new GameTime());

                Assert.Null(parent["child"]);
                Assert.Same(late, parent["late"]);
                // Adding a control whose ID already exists returns the existing control instead of
                // the new one.
                Assert.Same(late, parent.AddControl(new BaseControl("late")));
                Assert.True(late.Loaded);
                Assert.Same(late, parent.GetControl<BaseControl>("late"));
                // GetControl matches on type as well as ID, so asking for a Child by the ID of a
                // plain BaseControl gives null.
                Assert.Null(parent.GetControl<Child>("late"));
            });
        }

        /// <summary>
        /// Records its ID each time it draws, after the base drawing, so the log shows the draw
        /// order.
        /// </summary>
        private class Drawn : BaseControl
        {
            public List<string> Log;

            public override void Draw()
            {
                base.Draw();
                Log.Add(ID);
            }
        }

        [Fact]
        public void ControlsDrawInCallOrderInTheManagerAndUnderAParent()
        {
            fx.WithCore(core =>
            {
                var log = new List<string>();
                var parent = core.ControlManager.AddControl(new BaseControl("parent"));
                parent.AddControl(new Drawn { ID = "a", Log = log });
                var b = parent.AddControl(new Drawn { ID = "b", Log = log });
                core.ControlManager.AddControl(new Drawn { ID = "first", Log = log });
                var second = core.ControlManager.AddControl(new Drawn { ID = "second", Log = log });

                // CallOrder 1 draws before 0 at each level, so "second" comes before the parent
                // and "b" before "a". Children draw with their parent, and equal orders keep the
                // order in which controls were added, which puts "first" last.
                second.CallOrder = 1;
                b.CallOrder = 1;
                EngineFixture.Frame(core);

                Assert.Equal(new[] { "second", "b", "a", "first" }, log);
            });
        }

        [Fact]
        public void BottomAndRightPinControlsToTheScreenOrTheirParent()
        {
            fx.WithCore(core =>
            {
                var corner = new BackgroundControl { Width = 30, Height = 40 };
                core.ControlManager.AddControl(corner);
                // For a top-level control, Bottom and Right are margins from the screen's edges.
                // At a scale of 2 on an 800 by 480 screen: x = 800 - 60 - 10 and y = 480 - 80 -
                // 20.
                corner.Bottom = 10;
                corner.Right = 5;
                Assert.Equal(new Rectangle(800 - 60 - 10, 480 - 80 - 20, 60, 80), corner.Bounds);

                var panel = new BackgroundControl { Width = 100, Height = 50, Origin = new Vector2(10, 10) };
                var inside = panel.AddControl(new BackgroundControl { Width = 20, Height = 10 });
                // Inside a parent, the margins are taken from the parent's edges in unscaled
                // units: 100 - 20 - 0 = 80 across and 50 - 10 - 5 = 35 down. These are scaled by 2
                // and added to the parent's scaled origin of 20, and Bottom still reads back as 5.
                inside.Bottom = 5;
                inside.Right = 0;
                Assert.Equal(new Vector2(20 + 2 * 80, 20 + 2 * 35), inside.Origin);
                Assert.Equal(5, inside.Bottom);
            });
        }
    }
}
