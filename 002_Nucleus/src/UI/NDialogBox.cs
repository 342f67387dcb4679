/*
 * DialogueBoxText is a serializable dialogue entry whose Text is read and written through
 * LocalizationHelper rather than a field. DialogBoxControl takes one entry, wraps its text to the
 * width left beside its display child, cuts the lines into pages of two, and shows one page at a
 * time. Each release advances to the next page. On the page that carries the caller's tag, the
 * control hides itself and runs the end callbacks, and the click callbacks run on every release.
 * The background and font come from LoadContent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus.UI
{
    [NSerialize]
    public class DialogueBoxText : ILocalized
    {
        /// <summary>
        /// Gets or sets an un-parsed tag that can be used for any purpose.
        /// </summary>
        public object Tag;
        public DialogueBoxText()
        {
            // Each new entry gets a fresh GUID string as its ID, so two entries only share an ID
            // if one is assigned.
            ID = Guid.NewGuid().ToString();
            Responses = new DialogueBoxResponses();
            LocalizedProperties = new LocalizedProperties();
        }
        /// <summary>
        /// Gets or sets the possible responses like "Yes, No" etc.
        /// </summary>
        public DialogueBoxResponses Responses { get; set; }
        /// <summary>
        /// Gets or sets the texture face of the character
        /// </summary>
        public Texture2D Face { get; set; }
        /// <summary>
        /// Gets or sets a unique ID for the text.
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text { get { return LocalizationHelper.GetValue(this, "Text"); }
            set {
                // The value is stored by LocalizationHelper under the name "Text" for this object,
                // and the getter reads it back the same way.
                LocalizationHelper.SetValue(this, "Text", value);
            }
        }
        public int Order { get; set; }
        public LocalizedProperties LocalizedProperties { get; set; }
        /// <summary>
        /// Gets or sets a quest ID that should start when this text occur.
        /// </summary>
        public string QuestActiveID { get; set; }
        /// <summary>
        /// Gets or sets a quest ID that should finish when this text occur.
        /// </summary>
        public string FinishQuestID { get; set; }
        /// <summary>
        /// Gets or sets if that is the finish text.
        /// </summary>
        public bool IsFinish { get; set; }
        /// <summary>
        /// Gets or sets the parent dialog ID.
        /// </summary>
        public string ParentDialogueID { get; set; }
    }
    public class DialogBoxControl : UIControl
    {
        public DialogBoxDisplayControl Display { get; set; }
        /// <summary>
        /// This is the index of the page currently shown in TextList.
        /// </summary>
        int textIndex = 0;
        public List<DialogBoxTextItem> TextList { get; set; }
        public DialogBoxTextItem TextItem
        {
            get
            {
                // Past the last page this returns null, and Update, CustomDraw and the release
                // handler all treat null as nothing to show.
                if (TextList.Count <= textIndex)
                    return null;
                return TextList[textIndex];
            }
            set
            {
                // This selects the last page with a matching ID where both tags are non-null.
                // AddText tags only the final page, so in practice this jumps to the end of the
                // matching text.
                for (int i = 0; i < TextList.Count; i++)
                {
                    var text = TextList[i];
                    if (text.Tag != null && value.Tag != null && text.ID == value.ID)
                    {
                        textIndex = i;
                    }
                }
            }
        }
        public Texture2D Background { get; set; }
        /// <summary>
        /// Both lists run in order when the tagged last page is released, and before ClickEvent.
        /// </summary>
        public List<Action<DialogBoxTextItem>> EndTextEvent = new List<Action<DialogBoxTextItem>>();
        public List<Action> EndTextSimpleEvent = new List<Action>();
        public List<Action<DialogBoxTextItem>> ClickEvent = new List<Action<DialogBoxTextItem>>();
        public DialogBoxControl(string pictureBox, string pictureBoxBack) : base()
        {
            TextList = new List<DialogBoxTextItem>();
            RealSize = new Vector2(2048, 307);
            CurrentSize = new Vector2(400, 60);


            // The child is registered under the name that Update looks up to mirror this control's
            // visibility.
            Display = AddControl<DialogBoxDisplayControl>("DialogBoxDisplayControl", new DialogBoxDisplayControl(pictureBox, pictureBoxBack, "textures\\ui\\gameplay\\dialogbox\\characters\\juliane"));

            // The box stays hidden and disabled until AddText gives it pages.
            Visible = Enabled = false;
        }
        public void AddText(DialogueBoxText text, object tag)
        {
            // Any earlier pages are discarded, so only one entry is shown at a time.
            textIndex = 0;
            TextList = new List<DialogBoxTextItem>();
            string[] arrs = null;
            var rm = Core.Instance.RenderManager2D;
            var value = rm.CustomResolutionFactor;
            if (Font is SpriteFont)
            {
                // The wrap width is this control's width minus the display child's width, and the
                // wrapped text is then cut at each line break.
                arrs = StringExtensions.WrapText(text.Text, Bounds.Width - Display.Bounds.Width, (SpriteFont)Font).Split(new char[] { '\n' });
            }
            else
            {
                arrs = StringExtensions.WrapText(text.Text, Bounds.Width - Display.Bounds.Width, (NucleusFont)Font).Split(new char[] { '\n' });
            }
            DialogBoxTextItem item = new DialogBoxTextItem();
            int count = 2;
            int countValues = 1;
            for (int i = 0; i < arrs.Length; i++)
            {
                item.Text += arrs[i] + "\n";
                item.ID = text.ID;
                // Only the final page carries the tag. If tag is null, no page has one, so the end
                // callbacks never fire and releases just run past the last page.
                if (i + 1 == arrs.Length)
                    item.Tag = tag;
                if (countValues == count || i + 1 == arrs.Length)
                {
                    TextList.Add(item);
                    item = new DialogBoxTextItem();
                    countValues = 0;
                }
                countValues++;
            }
            textIndex = 0;
            Enabled = Visible = true;
        }
        public override void LoadContent()
        {
            base.LoadContent();
            // LoadContent sets Font to a NucleusFont, so the SpriteFont branches apply only if
            // Font is replaced afterward.
            Background = Core.Instance.ContentManager.Load<Texture2D>("textures\\ui\\gameplay\\dialogbox\\dialogbox");
            Font = Core.Instance.ContentManager.Load<NucleusFont>("fonts\\nFont22");
        }
        public override void __Collision_OnRelease(UICollisionZone2D zone, bool inside)
        {
            base.__Collision_OnRelease(zone, inside);
            // The end callbacks run before the click callbacks, and on the tagged page the index
            // is not advanced, so TextItem stays on that page.
            bool end = false;
            if (TextItem != null)
            { 
                if (TextItem.Tag != null)
                {
                    // The box is hidden before the callbacks run, so a callback that calls AddText
                    // shows it again.
                    Visible = Enabled = false;
                    for (int i = 0; i < EndTextEvent.Count; i++)
                    {
                        var it = EndTextEvent[i];
                        it.Invoke(TextItem);
                    }
                    for (int i = 0; i < EndTextSimpleEvent.Count; i++)
                    {
                        var it = EndTextSimpleEvent[i];
                        it.Invoke();
                    }
                    end = true;
                }
                for (int i = 0; i < ClickEvent.Count; i++)
                {
                    var it = ClickEvent[i];
                    it.Invoke(TextItem);
                }
                if (!end)
                    textIndex++;
            }
        }
        public override void Update()
        {
            // The base update runs only while a page remains.
            if (TextItem != null)
                base.Update();
            this["DialogBoxDisplayControl"].Enabled = this["DialogBoxDisplayControl"].Visible = Visible;
        }
        public override void CustomDraw(Rendering.IDrawer2D drawer)
        {
            base.CustomDraw(drawer);
            if (TextItem != null)
            {
                var rm = Core.Instance.RenderManager2D;
                var value = rm.CustomResolutionFactor;
                drawer.Draw(Background, Bounds, Color.White);
                // The text starts 105 by 10 units from the origin, scaled by the control's scale
                // and then by the resolution factor.
                var pos = (Origin + new Vector2(105 * GlobalScale.X, 10 * GlobalScale.Y)) * value;

                if (Font is SpriteFont)
                {
                    drawer.DrawString((SpriteFont)Font, TextItem.Text, pos, Color.White);
                }
                else
                {
                    int emptySpace = 0;
                    drawer.DrawString((NucleusFont)Font, TextItem.Text, pos, Color.White, 0, Color.Black, emptySpace, 0, Vector2.Zero, value);
                }
            }
        }
    }
}
