/*
 * Hosts the in-game HUD and runs NPC dialogue. The constructor registers itself as the static
 * Current instance, creates the navstar, status bar, action buttons, dialogue box and response
 * panel, and hooks BeforeDraw into the render pipeline. AddDialogue shows a line only when neither
 * dialogue control is visible, and it freezes the player. When a line finishes, DialogBoxEndText
 * offers its responses, chains to the next text, or ends the conversation and unfreezes the
 * player. Response clicks pass through QuestHelper to pick the next text. While a Persona is set,
 * BeforeDraw renders that character into an offscreen target used as the dialogue portrait.
 */
using System.Collections.Generic;
using Nucleus;
using Futuron.Quest;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Futuron.Quest.History;

namespace Futuron.UI.Gameplay
{
    public class GameplayUIs : BaseControl
    {
        public Navstar Navstar;
        /// <summary>
        /// Offscreen 256×256 target with depth and stencil. It is redrawn before each render while
        /// a speaker is set and becomes the dialogue box picture.
        /// </summary>
        public RenderTarget2D CharacterTarget;

        public DialogBoxControl DialogBox { get; set; }
        public DialogBoxResponseControl DialogBoxResponse { get; set; }
        public ActionGroupControl ActionGroup { get; set; }
        public StatusBarControl StatusBar { get; set; }

        /// <summary>
        /// Separate camera used only to frame the portrait.
        /// </summary>
        private TargetCamera3D Camera;
        /// <summary>
        /// Speaker drawn in the portrait. AddDialogue sets it from the parent dialogue's person,
        /// and it is cleared whenever a conversation ends.
        /// </summary>
        private Personage Persona;

        #region Singleton
        /// <summary>
        /// Last constructed instance; the static AddDialogue depends on it being set.
        /// </summary>
        public static GameplayUIs Current { get; set; }
        #endregion

        public GameplayUIs()
            : base()
        {
            GameplayUIs.Current = this;

            CharacterTarget = new RenderTarget2D(Core.Instance.GraphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            Camera = new TargetCamera3D();
            Camera.Position = new Vector3(0,0,-100);
            Camera.LoadContent();

            //Add the navstar
            this.Navstar = new Navstar(true);
            this.AddControl(this.Navstar);

            this.StatusBar = this.AddControl(new StatusBarControl());

            this.ActionGroup = this.AddControl(new ActionGroupControl("textures\\ui\\gameplay\\actionbuttons\\designChip"));
            this.ActionGroup.Visible = ActionGroup.Enabled = true;

            this.DialogBox = this.AddControl(new DialogBoxControl("textures\\ui\\gameplay\\dialogbox\\picturebox", "textures\\ui\\gameplay\\dialogbox\\picturebox_back"));
            this.DialogBox.Bottom = 0;
            this.DialogBox.Left = 0;
            this.DialogBox.EndTextEvent.Add(DialogBoxEndText);

            this.DialogBoxResponse = this.AddControl(new DialogBoxResponseControl("textures\\ui\\gameplay\\dialogbox\\responsescreen", "textures\\ui\\gameplay\\dialogbox\\responseanswer"));
            this.DialogBoxResponse.OnClick.Add(DialogBoxResponse_OnClick);


            // Paired with the removal in Dispose, so the render manager stops calling into this
            // object once it is disposed.
            Core.Instance.IrisRenderManager.RenderAction.BeforeRenderActions.Add(this.BeforeDraw);
        }

        public override void Draw()
        {
            base.Draw();
        }
        private void BeforeDraw()
        {
            GraphicsDevice device = Core.Instance.GraphicsDevice;
            // Draws only while a speaker is set, DialogueManager knows its ID and its model
            // exists.
            if (this.Persona != null && DialogueManager.Singleton.Persons.ContainsKey(Persona.ID))
            {
                NucleusModel model = Persona.Character.NucleusModel;
                if (model == null)
                    return;

                device.SetRenderTarget(this.CharacterTarget);
                // Cleared to transparent so only the model shows in the dialogue picture.
                device.Clear(Color.Transparent);

                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;

                BoundingSphere sphere = new BoundingSphere(Vector3.Zero, 0);
                for (int i = 0; i < model.Meshes.Length; i++)
                {
                    NucleusModelMesh mesh = model.Meshes[i];
                    sphere = BoundingSphere.CreateMerged(mesh.BoundingSphere, sphere);
                }

                this.Camera.NearPlane = 1f;
                this.Camera.FarPlane = 5000f;
                this.Camera.Position = this.Persona.Character.Picture_CamPosition;
                this.Camera.Target = this.Persona.Character.Picture_CamTarget;

                // Serves as the direction of the second directional light, so the portrait is lit
                // along the camera's view ray.
                Vector3 direction = Vector3Util.Direction(this.Camera.Position, this.Camera.Target);

                Camera.Update();
                Camera.Draw();

                // Only the character's world scale is applied, not its placement, so the meshes
                // are framed by Picture_CamPosition and Picture_CamTarget around their own
                // transforms.
                Matrix scale = Matrix.CreateScale(Persona.Character.World.GetScale());

                for (int i = 0; i < model.Meshes.Length; i++)
                {
                    NucleusModelMesh mesh = model.Meshes[i];

                    // The second light is changed only for this pass and restored after drawing,
                    // so the shared effect keeps its scene lighting for the normal render.
                    bool prevEnabledLight2 = false;
                    Vector3 prevDirection2 = Vector3.Zero;
                    if (mesh.Effect is BasicEffect)
                    {
                        BasicEffect effect = (BasicEffect)mesh.Effect;
                        effect.World = mesh.World * scale;
                        effect.Projection = this.Camera.Projection;
                        effect.View = this.Camera.View;

                        prevDirection2 = effect.DirectionalLight2.Direction;
                        prevEnabledLight2 = effect.DirectionalLight2.Enabled;
                        effect.DirectionalLight2.Enabled = true;
                        effect.DirectionalLight2.Direction = direction;
                    }
                    else if (mesh.Effect is SkinnedEffect)
                    {
                        SkinnedEffect effect = (SkinnedEffect)mesh.Effect;
                        effect.World = mesh.World * scale;
                        effect.Projection = this.Camera.Projection;
                        effect.View = this.Camera.View;
                        effect.SetBoneTransforms(this.Persona.Character.SkinTransforms);

                        prevDirection2 = effect.DirectionalLight2.Direction;
                        prevEnabledLight2 = effect.DirectionalLight2.Enabled;
                        effect.DirectionalLight2.Enabled = true;
                        effect.DirectionalLight2.Direction = direction;
                    }

                    // Only the first pass is applied; effects that are neither BasicEffect nor
                    // SkinnedEffect draw with their matrices unchanged.
                    mesh.Effect.CurrentTechnique.Passes[0].Apply();

                    device.Indices = mesh.IndexBuffer;
                    device.SetVertexBuffer(mesh.VertexBuffer);

                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, mesh.VertexOffset, 0,
                                                 mesh.NumVertices, mesh.StartIndex, mesh.PrimitiveCount);

                    if (mesh.Effect is BasicEffect)
                    {
                        BasicEffect effect = (BasicEffect)mesh.Effect;
                        effect.DirectionalLight2.Enabled = prevEnabledLight2;
                        effect.DirectionalLight2.Direction = prevDirection2;
                    }
                    else if (mesh.Effect is SkinnedEffect)
                    {
                        SkinnedEffect effect = (SkinnedEffect)mesh.Effect;
                        effect.DirectionalLight2.Enabled = prevEnabledLight2;
                        effect.DirectionalLight2.Direction = prevDirection2;
                    }

                }

                // Returns to the backbuffer before the finished portrait is handed to the dialogue
                // box.
                device.SetRenderTarget(null);

                if (GameplayUIs.Current != null && GameplayUIs.Current.DialogBox != null)
                {
                    // The dialogue picture and title are refreshed with the portrait and speaker
                    // name on every frame the portrait is drawn.
                    GameplayUIs.Current.DialogBox.Display.Picture.BackgroundTexture = this.CharacterTarget;
                    GameplayUIs.Current.DialogBox.Display.Text = Persona.Character.Name;
                }
            }
        }

        #region Handling Responses and text
        private void DialogBoxResponse_OnClick(DialogueBoxResponse item)
        {
            // Only responses tagged with a DialogueResponse act. QuestHelper returns the follow-up
            // text, and a null result ends the conversation by unfreezing the player and dropping
            // the speaker.
            if (item.Tag != null && item.Tag is DialogueResponse)
            {
                DialogueText nexttext = QuestHelper.CheckReponseOptions(Player.Current, (DialogueResponse)item.Tag);

                if (nexttext != null)
                    AddDialogue(nexttext);
                else
                {
                    Player.Current.Physics.Enabled = true;
                    Player.Current.Input.Enabled = true;
                    Persona = null;
                }
            }
        }
        private void DialogBoxEndText(DialogBoxTextItem textItem)
        {
            // Runs when the box finishes a text. QuestHelper.CheckTextOptions runs on the same
            // text object before its responses are read.
            if (textItem.Tag is DialogueText)
            {
                DialogueText text = textItem.Tag as DialogueText;
                DialogueBoxResponses CurrResponses = new DialogueBoxResponses();

                QuestHelper.CheckTextOptions(text);

                //Add possible responses
                if (text.Responses.Count > 0)
                {
                    foreach (DialogueResponse resp in text.Responses.Values)
                    {
                        DialogueBoxResponse response = new DialogueBoxResponse() { Tag = resp, ID = resp.ID, Text = resp.Text };
                        CurrResponses.Add(response.ID, response);
                    }
                    this.DialogBoxResponse.AddRange(CurrResponses);

                    // The player stays frozen while choosing; DialogBoxResponse_OnClick or a later
                    // end of conversation releases it.
                    Player.Current.Physics.Enabled = false;
                    Player.Current.Input.Enabled = false;
                }
                else
                {
                    //Check for next dialogue
                    if (!string.IsNullOrEmpty(text.NextTextID))
                    {
                        DialogueText nextText = DialogueManager.Singleton.GetTextByID(text.NextTextID);

                        // An unknown NextTextID ends the dialogue and restores player control.
                        if (nextText != null)
                            AddDialogue(nextText);
                        else
                        {
                            Player.Current.Physics.Enabled = true;
                            Player.Current.Input.Enabled = true;
                            Persona = null;
                        }
                    }
                    else
                    {
                        Player.Current.Physics.Enabled = true;
                        Player.Current.Input.Enabled = true;
                        Persona = null;
                    }
                }
            }
        }
        #endregion
        #region Add Text
        /// <summary>
        /// Passes ignoreFight false, so nothing is shown while the player is fighting.
        /// </summary>
        public static void AddDialogue(DialogueText dialogue)
        {
            AddDialogue(dialogue, false);
        }
        public static void AddDialogue(DialogueText dialogue, bool ignoreFight)
        {
            if (!Player.Current.Fighting || ignoreFight)
            {
                // A null dialogue is ignored. Otherwise a text is shown if it is not once-only, or
                // if it is once-only and not yet read.
                if (dialogue != null && (dialogue.IsOnceOnly && !dialogue.HasAlreadyRead || !(dialogue.IsOnceOnly)))
                {
                    // A dialogue already on screen wins: a new one is dropped, not queued.
                    if (!GameplayUIs.Current.DialogBox.Visible && !GameplayUIs.Current.DialogBoxResponse.Visible)
                    {
                        DialogueBoxText newDialogueBoxText = new DialogueBoxText() { ID = dialogue.ID, Text = dialogue.Text };

                        //Load responses, if any
                        foreach (KeyValuePair<string, DialogueResponse> response in dialogue.Responses)
                        {
                            // Response IDs come from the dictionary keys and their texts from the
                            // responses.
                            newDialogueBoxText.Responses.Add(response.Key, new DialogueBoxResponse() { ID = response.Key, Text = response.Value.Text });
                        }

                        IDialogue parentDialogue = dialogue.ParentDialogue;
                        // A parent dialogue names a person whose instance becomes the portrait
                        // speaker; without one the portrait texture is cleared.
                        if (parentDialogue != null)
                            Current.Persona = DialogueManager.Singleton.Instances[parentDialogue.PersonID];
                        else
                            Current.DialogBox.Display.Picture.BackgroundTexture = null;
                        GameplayUIs.Current.DialogBox.AddText(newDialogueBoxText, dialogue);

                        Player.Current.Physics.Enabled = false;
                        Player.Current.Input.Enabled = false;

                        // Marked read only after it has been handed to the box, so a once-only
                        // text that was dropped can still show later.
                        dialogue.HasAlreadyRead = true;

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Unhooks BeforeDraw before CharacterTarget is disposed, so no portrait render can target
        /// a disposed surface; Navstar is removed and disposed explicitly.
        /// </summary>
        public override void Dispose()
        {
            Core.Instance.IrisRenderManager.RenderAction.BeforeRenderActions.Remove(this.BeforeDraw);
            base.Dispose();
            CharacterTarget.Dispose();
            RemoveControl(Navstar);
            Navstar.Dispose();
        }

        public override void Update()
        {
            if (Player.Current != null)
            {
                // The percentages are truncated by the int cast, e.g. 99.9 shows as 99.
                this.StatusBar.HP = (int)Player.Current.Character.Attributes.HPPercent;
                this.StatusBar.SP = (int)Player.Current.Character.Attributes.SPPercent;
            }

            // Action buttons are hidden and disabled while either dialogue control is visible.
            this.ActionGroup.Visible = this.ActionGroup.Enabled = !this.DialogBox.Visible && !this.DialogBoxResponse.Visible;
            base.Update();
        }
    }
}
