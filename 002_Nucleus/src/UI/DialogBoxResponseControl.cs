/*
 * Shows up to three clickable dialogue responses over a background and reports the chosen one to
 * listeners. The constructor builds the background and three stacked, hidden buttons; AddRange
 * fills the buttons and ResponseList from the same ordered values, so button N always maps to
 * ResponseList[N]. A button release takes its entry, hides the control, empties the list and calls
 * every OnClick action with that response. Update keeps Enabled and Visible tied to whether
 * ResponseList holds anything, so the control hides itself once the list is emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Nucleus.UI.Controls;

namespace Nucleus.UI
{
    /// <summary>
    /// Dialog box response control.
    /// </summary>
    public class DialogBoxResponseControl : UIControl
    {
        private int textIndex = 0;
        private ButtonControl select1, select2, select3;
        /// <summary>
        /// Called when a response is selected.
        /// </summary>
        public List<Action<DialogueBoxResponse>> OnClick = new List<Action<DialogueBoxResponse>>();

        /// <summary>
        /// Inits this UIControl with custom values.
        /// </summary>
        public DialogBoxResponseControl(string responseScreenPath, string responseAnswer)
        {

            var interfaceFont = "fonts\\nFont22.nf";
            var font = Core.Instance.ContentManager.LoadFont(interfaceFont);
            ResponseList = new List<DialogueBoxResponse>();

            RealSize = new Vector2(2048, 1229);
            CurrentSize = new Vector2(400, 240);

            // The wrap width follows UI scale and resolution: with GlobalScale.X 1 and
            // CustomResolutionFactor.X 2, labels wrap at 600.
            var labelWidthLimit = (300 * GlobalScale.X) * Core.Instance.RenderManager2D.CustomResolutionFactor.X;

            BackgroundControl back = AddControl<BackgroundControl>("BackgroundControl", new BackgroundControl());
            back.TextureName = responseScreenPath;
            back.RealSize = new Vector2(2048, 1229);
            back.CurrentSize = new Vector2(400, 240);

            select1 = AddControl<ButtonControl>("Select1", new ButtonControl());
            select1.RealSize = new Vector2(2048f, 332f);
            select1.CurrentSize = new Vector2(400, 60);
            select1.ButtonTextureName = null;
            select1.ButtonTextureNamePress = responseAnswer;
            select1.Top = 28;
            select1.Label.Font = font;
            select1.Label.IsMultiline = true;
            select1.Label.IsFixedWidth = true;
            select1.Label.Top = 10;
            select1.Label.Left = 20;
            select1.Label.Width = labelWidthLimit;
            select1.Label.Color = Color.White;
            select1.Visible = false;

            select2 = AddControl<ButtonControl>("Select2", new ButtonControl());
            select2.RealSize = new Vector2(2048f, 332f);
            select2.CurrentSize = new Vector2(400, 60);
            select2.ButtonTextureName = null;
            select2.ButtonTextureNamePress = responseAnswer;
            // Each button sits 3 units below the one above: if Height were 60, select2.Top would
            // be 28 + 60 + 3 = 91 and select3.Top 91 + 60 + 3 = 154.
            select2.Top = select1.Top + select1.Height + 3f;
            select2.Label.Font = font;
            select2.Label.IsMultiline = true;
            select2.Label.IsFixedWidth = true;
            select2.Label.Width = labelWidthLimit;
            select2.Label.Top = 10;
            select2.Label.Left = 20;
            select2.Label.Color = Color.White;
            select2.Visible = false;

            select3 = AddControl<ButtonControl>("Select3", new ButtonControl());
            select3.RealSize = new Vector2(2048f, 332f);
            select3.CurrentSize = new Vector2(400, 60);
            select3.ButtonTextureName = null;
            select3.ButtonTextureNamePress = responseAnswer;
            select3.Top = select2.Top + select2.Height + 3f;
            select3.Label.Font = font;
            select3.Label.IsMultiline = true;
            select3.Label.IsFixedWidth = true;
            select3.Label.Width = labelWidthLimit;
            select3.Label.Top = 10;
            select3.Label.Left = 20;
            select3.Label.Color = Color.White;
            select3.Visible = false;

            // All three buttons share one flow, differing only in which ResponseList index they
            // read.
            select1.Collision.OnRelease += Select1Collision_OnRelease;
            select2.Collision.OnRelease += Select2Collision_OnRelease;
            select3.Collision.OnRelease += Select3Collision_OnRelease;

            // The control stays disabled and hidden until AddRange supplies responses.
            Enabled = Visible = false;
        }

        private void Select1Collision_OnRelease(UICollisionZone2D zone, bool inside)
        {
            // A click only counts when its button has a matching entry; with an empty list,
            // releasing the first button does nothing.
            if (OnClick != null && ResponseList.Count > 0)
            {
                // Hiding happens before the handlers run, so a handler that calls AddRange can
                // show the control again without being overridden.
                Enabled = Visible = false;
                // Cleared before the handlers, so a handler may add new responses.
                var response = ResponseList[0];
                ResponseList.Clear();

                for (int i = 0; i < OnClick.Count; i++)
                    OnClick[i](response);
            }
        }

        private void Select2Collision_OnRelease(UICollisionZone2D zone, bool inside)
        {
            // Requires at least two responses, so index 1 exists.
            if (OnClick != null && ResponseList.Count > 1)
            {
                Enabled = Visible = false;
                var response = ResponseList[1];
                ResponseList.Clear();

                for (int i = 0; i < OnClick.Count; i++)
                    OnClick[i](response);
            }
        }

        private void Select3Collision_OnRelease(UICollisionZone2D zone, bool inside)
        {
            // Requires at least three responses, so index 2 exists.
            if (OnClick != null && ResponseList.Count > 2)
            {
                Enabled = Visible = false;
                var response = ResponseList[2];
                ResponseList.Clear();

                for (int i = 0; i < OnClick.Count; i++)
                    OnClick[i](response);
            }
        }

        /// <summary>
        /// Gets or sets the response list.
        /// </summary>
        public List<DialogueBoxResponse> ResponseList { get; set; }

        /// <summary>
        /// Adds the given responses to be displayed in the Dialog Box.
        /// </summary>
        /// <param name="texts">Texts to add.</param>
        public void AddRange(DialogueBoxResponses texts)
        {
            // Every button is reset first, so responses from an earlier call never linger when
            // fewer texts arrive.
            select1.Visible = select2.Visible = select3.Visible = false;
            select1.Text = string.Empty;
            select2.Text = string.Empty;
            select3.Text = string.Empty;

            if (texts.Count > 0)
            {
                // The button order comes from enumerating texts.Values, which is the same order
                // used to fill ResponseList below, keeping each button aligned with its entry.
                select1.Text = texts.Values.ToList()[0].Text;
                select1.Visible = true;
            }
            if (texts.Count > 1)
            {
                select2.Text = texts.Values.ToList()[1].Text;
                select2.Visible = true;
            }
            if (texts.Count > 2)
            {
                select3.Text = texts.Values.ToList()[2].Text;
                select3.Visible = true;
            }

            // The responses replace any earlier ones, so the buttons' indices match the list.
            ResponseList.Clear();
            // More than three responses are all stored, but only the first three get a button.
            foreach (var re in texts.Values)
                ResponseList.Add(re);

            // Showing the control here matches what Update derives on the next frame, since the
            // list is now non-empty; with zero texts, Update hides it again.
            Enabled = Visible = true;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // This sets the control's own Font; the button labels received their font directly in
            // the constructor.
            Font = Core.Instance.ContentManager.Load<NucleusFont>("fonts/nFont18");
        }

        public override void Update()
        {
            // Visibility is recomputed every frame from the list before base.Update runs, so
            // emptying or filling ResponseList from outside hides or shows the control.
            Enabled = Visible = ResponseList.Count > 0;

            base.Update();
        }
    }
}
