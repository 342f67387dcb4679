/*
 * Draws 2D controls each frame through a SpritebatchDrawer. StartDraw clears the screen and
 * empties the frame's queue, and StartDraw(control) queues each 2D control. EndDraw draws the
 * queue in one batch, breaking it to set a clipped scissor rectangle for each masked control and
 * its children. It then draws the sprites in endList, one batch per sprite, each with its own
 * effect. ApplyCustomResolution scales drawing to a chosen resolution through a factor and a
 * viewport, and device resource events keep a running estimate of texture and buffer memory in
 * UsedMemory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering {
	public class DefaultRenderManager2D : IRenderManager2D {
		public IDrawer2D Drawer { get { return spriteBatchDrawer; } }
		SpritebatchDrawer spriteBatchDrawer = null;
		protected SpritebatchDrawer SpriteBatchDrawer { get { return spriteBatchDrawer; } set { spriteBatchDrawer = value; } }
		protected List<IControl> ToDraw = null;

		public Rectangle ScreenBounds { get; protected set; }
		public Vector2 InverseCustomResolutionFactor { get; protected set; }
		public Vector2 CustomResolutionFactor { get; protected set; }
		public Point BlackStripesPosition { get; protected set; }
		public Vector2 Origin { get; protected set; }

		public Viewport? CustomResolutionViewport { get; protected set; }
		/// <summary>
		/// The viewport is offset by half of newResolution and shrunk by all of it, so
		/// newResolution is the total size of the bars, split evenly between both sides: with a
		/// 1280x720 backbuffer and newResolution (160, 0) the viewport is at (80, 0) with size
		/// 1120x720.
		/// </summary>
		public void ApplyCustomResolution(int lastWidth, int lastHeight, bool keepRatio) {
			int width = lastWidth, height = lastHeight;
			Viewport backbuffer = graphicsDevice.Viewport;
			Viewport lastOne = new Viewport(0, 0, width, height);
			Point newResolution;
			CustomResolutionFactor = ViewportUtil.GetFactor(lastOne, backbuffer, keepRatio, out newResolution);
			// The inverse is taken per component, so a factor of (0.5, 2) gives (2, 0.5).
			InverseCustomResolutionFactor = new Vector2(1) / CustomResolutionFactor;
			BlackStripesPosition = new Point(newResolution.X / 2, newResolution.Y / 2);
			lastOne = new Viewport(BlackStripesPosition.X, BlackStripesPosition.Y, (backbuffer.Width - newResolution.X), backbuffer.Height - newResolution.Y);
			CustomResolutionViewport = lastOne;
			// ScreenBounds stays in the requested resolution's units, not the backbuffer's.
			ScreenBounds = new Rectangle(0, 0, lastWidth, lastHeight);
		}
		/// <summary>
		/// Reset leaves CustomResolutionViewport as it is, so StartDraw keeps applying the last
		/// custom viewport.
		/// </summary>
		public void Reset() {
			CustomResolutionFactor = Vector2.One;
			InverseCustomResolutionFactor = Vector2.One;
			BlackStripesPosition = new Point(0, 0);

			SpriteBatchDrawer.Dispose();
			SpriteBatchDrawer = new SpritebatchDrawer();
			ToDraw = new List<IControl>();

			BackbufferColor = new Color(128, 128, 128);
		}

		protected GraphicsDevice graphicsDevice = null;

		public List<IControl> Controls { get; set; }
		public Color BackbufferColor { get; set; }
		public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }
		public RenderAction RenderAction { get; protected set; }

		public DefaultRenderManager2D() {
			CustomResolutionFactor = Vector2.One;
			InverseCustomResolutionFactor = Vector2.One;
			RenderAction = new RenderAction();
			BackbufferColor = new Color(128, 128, 128);
			graphicsDevice = Core.Instance.GraphicsDevice;
			// Only resources created after this subscription are counted into UsedMemory.
			Core.Instance.GraphicsDevice.ResourceCreated += GraphicsDevice_ResourceCreated;
			Core.Instance.GraphicsDevice.ResourceDestroyed += GraphicsDevice_ResourceDestroyed;
			ScreenBounds = graphicsDevice.Viewport.Bounds;
			Controls = new List<IControl>();
			ToDraw = new List<IControl>();
			SpriteBatchDrawer = new SpritebatchDrawer();
			endList = new List<ISprite>();
			ScissorState = new RasterizerState();
			ScissorState.ScissorTestEnable = true;
		}

		public ulong UsedMemory { get; protected set; }

		/// <summary>
		/// Each resource's size is stored in its Tag so ResourceDestroyed, which receives that Tag,
		/// can subtract exactly what was added; this replaces any Tag value at creation.
		/// </summary>
		void GraphicsDevice_ResourceCreated(object sender, ResourceCreatedEventArgs e) {
			if (e.Resource is Texture2D) {
				Texture2D tex = (Texture2D)e.Resource;
				ulong size = CalculateTexture2DSize(tex);
				UsedMemory += size;
				tex.Tag = size;
			} else if (e.Resource is VertexBuffer) {
				VertexBuffer tex = (VertexBuffer)e.Resource;
				ulong size = CalculateVertexBufferSize(tex);
				UsedMemory += size;
				tex.Tag = size;
			} else if (e.Resource is IndexBuffer) {
				IndexBuffer tex = (IndexBuffer)e.Resource;
				ulong size = CalculateIndexBufferSize(tex);
				UsedMemory += size;
				tex.Tag = size;
			}
		}
		/// <summary>
		/// Only the top level is counted, so a 256x256 Color texture is 256*256*4 = 262144 bytes.
		/// Formats other than Color, Vector4 and Single count as 0.
		/// </summary>
		public static ulong CalculateTexture2DSize(Texture2D tex) {
			switch (tex.Format) {
				case SurfaceFormat.Color:
					return (ulong)(tex.Width * tex.Height * 4);
				case SurfaceFormat.Vector4:
					return (ulong)(tex.Width * tex.Height * (4 * 4));
				case SurfaceFormat.Single:
					return (ulong)(tex.Width * tex.Height * 4);
				case SurfaceFormat.Vector2:
				default:
					return 0;
			}
		}
		public static ulong CalculateVertexBufferSize(VertexBuffer buf) {
			return (ulong)(buf.VertexCount * buf.VertexDeclaration.VertexStride);

		}
		public static ulong CalculateIndexBufferSize(IndexBuffer buf) {
			// 16-bit indices take 2 bytes each and other sizes take 4, so 600 sixteen-bit indices
			// come to 1200 bytes.
			return (ulong)(buf.IndexElementSize == IndexElementSize.SixteenBits ? buf.IndexCount * 2 : buf.IndexCount * 4);
		}
		/// <summary>
		/// Only resources whose Tag still holds the ulong set at creation reduce UsedMemory.
		/// </summary>
		void GraphicsDevice_ResourceDestroyed(object sender, ResourceDestroyedEventArgs e) {
			if (e.Tag is ulong) {
				UsedMemory -= (ulong)e.Tag;
			}
		}
		public virtual void StartDraw() {
			if (CustomResolutionViewport != null) {
				GraphicsDevice.Viewport = CustomResolutionViewport.Value;
			}
			GraphicsDevice.Clear(BackbufferColor);

			// Setting Capacity to 0 after Clear releases the list's backing array every frame.
			ToDraw.Clear();
			ToDraw.Capacity = 0;
			RenderAction.BeginDraw();
		}
		/// <summary>
		/// This returns true only for 2D controls with no Mask. Masked controls are still queued,
		/// and EndDraw draws their children itself.
		/// </summary>
		public virtual bool StartDraw(IControl control) {
			if (control is I2D) {
				I2D two = (I2D)control;
				ToDraw.Add(control);
				return two.Mask == null;
			} else {
				return false;
			}
		}
		/// <summary>
		/// The camera transform is applied first and the resolution factor second, so camera output
		/// is in requested-resolution units before it is scaled to the screen.
		/// </summary>
		protected void DrawSprite(ISprite sprite) {
			Vector2 pos = sprite.Position;
			Rectangle bounds = sprite.Bounds;
			if (sprite.UseCamera) {
				ICamera2D camera = Core.Instance.CameraManager.Camera2D;
				if (camera != null) {
					pos = Vector2.Transform(pos, camera.World);
					bounds = RectangleUtil.Transform(bounds, camera.World);
				}
			}
			pos *= CustomResolutionFactor;
			bounds = RectangleUtil.Multiply(bounds, CustomResolutionFactor);
			// For a SpriteFont the shadow and outline passes come before the main text, so the
			// main text draws over them.
			if ((sprite.Font != null) && (!string.IsNullOrEmpty(sprite.Text))) {
				if (sprite.Font is SpriteFont) {
					SpriteFont font = (SpriteFont)sprite.Font;
					if (sprite.Shadow != 0) {
						SpriteBatchDrawer.DrawString(font, sprite.Text, pos + new Vector2(sprite.Shadow), sprite.ShadowColor);
					}
					if(sprite.Outline != 0) {
						// The outline is four copies shifted left, right, up and down, drawn in
						// black before the text itself, as the NucleusFont path draws it.
						SpriteBatchDrawer.DrawString(font, sprite.Text, pos + new Vector2(sprite.Outline, 0), Color.Black);
						SpriteBatchDrawer.DrawString(font, sprite.Text, pos - new Vector2(sprite.Outline, 0), Color.Black);
						SpriteBatchDrawer.DrawString(font, sprite.Text, pos + new Vector2(0, sprite.Outline), Color.Black);
						SpriteBatchDrawer.DrawString(font, sprite.Text, pos - new Vector2(0, sprite.Outline), Color.Black);
					}
					SpriteBatchDrawer.DrawString(font, sprite.Text, pos, sprite.Color);
				} else if (sprite.Font is NucleusFont) {
					NucleusFont nFont = (NucleusFont)sprite.Font;
					SpriteBatchDrawer.DrawString(nFont, sprite.Text, pos, sprite.Color, sprite.Shadow, sprite.ShadowColor, sprite.Outline);
					
				}
			}
			if (sprite.Texture != null && !sprite.Texture.IsDisposed) {
				if (sprite.Shadow != 0) {
					// The shadow copy is shifted by Shadow on both axes with its size unchanged.
					// The shift is applied after resolution scaling, so it is in screen pixels.
					SpriteBatchDrawer.Draw(sprite.Texture, RectangleUtil.Add(bounds, new Rectangle(sprite.Shadow, sprite.Shadow, 0, 0)), sprite.SourceRectangle, sprite.ShadowColor, sprite.RotationAngle, sprite.Origin, SpriteEffects.None, 0);
				}
				SpriteBatchDrawer.Draw(sprite.Texture, bounds, sprite.SourceRectangle, sprite.Color, sprite.RotationAngle, sprite.Origin, SpriteEffects.None, 0);
			}
			// A null BoundsRectangleColor skips the outline rectangle.
			if (sprite.BoundsRectangleColor != null) {
				Color col = sprite.BoundsRectangleColor.Value;
				SpriteBatchDrawer.DrawRectangle(bounds, col, sprite.RotationAngle);
			}
		}
		public virtual void EndDraw(IControl control) {
		}

		protected List<ISprite> endList = null;
		/// <summary>
		/// The device scissor rectangle and the drawer's rasterizer state are saved before the
		/// loop, and they are restored after each masked control.
		/// </summary>
		public virtual void EndDraw() {
			GraphicsDevice gDevice = Core.Instance.GraphicsDevice;
			Rectangle scissor = gDevice.ScissorRectangle;
			RasterizerState backupState = spriteBatchDrawer.RasterizerState;
			this.SpriteBatchDrawer.Begin();
			for (int i = 0; i < ToDraw.Count; i++) {
				IControl draw = ToDraw[i];
				if (draw is I2D) {
					I2D two = (I2D)draw;
					if (two.Mask == null) {
						DrawControl(draw);
					} else {
						// The running batch is ended so the masked control's draws start a new
						// batch with the scissor state.
						this.SpriteBatchDrawer.End();
						this.SpriteBatchDrawer.RasterizerState = ScissorState;
						Rectangle v2 = two.Mask.Value;
						// The mask is clipped to the viewport. With a viewport width of 800, a
						// mask at X 700 with width 200 becomes width 100, and a mask at X -50 with
						// width 200 becomes X 0, width 150.
						if (v2.Left + v2.Width > gDevice.Viewport.Width) {
							v2.Width -= ((v2.Left + v2.Width) - gDevice.Viewport.Width);
						}
						if (v2.Top + v2.Height > gDevice.Viewport.Height) {
							v2.Height -= ((v2.Top + v2.Height) - gDevice.Viewport.Height);
						}
						if (v2.X < 0) {
							v2.Width += v2.X;
							v2.X = 0;
						}
						if (v2.Y < 0) {
							v2.Height += v2.Y;
							v2.Y = 0;
						}
						// If the clipped mask lies wholly outside the viewport, the scissor
						// rectangle is left unchanged, so the control draws with the one already
						// set.
						if ((v2.Left < gDevice.Viewport.Width) && (v2.Top < gDevice.Viewport.Height) && (v2.Left + v2.Width > 0) && (v2.Top + v2.Height > 0)) {
							gDevice.ScissorRectangle = v2;
						}
						this.SpriteBatchDrawer.Begin();
						DrawControl(draw);
						// Children of a masked control are drawn here inside its scissor batch.
						if (draw.Enabled && draw.Visible) {
							RecursiveDraw(draw);
						}
						this.SpriteBatchDrawer.End();
						gDevice.ScissorRectangle = scissor;
						this.SpriteBatchDrawer.RasterizerState = backupState;
						this.SpriteBatchDrawer.Begin();
					}
				}
			}
			this.SpriteBatchDrawer.End();

			// Each endList sprite gets its own batch so its Effect can be set before Begin; the
			// drawer's previous effect is restored and the list emptied afterwards.
			Effect effect = this.SpriteBatchDrawer.Effect;
			for (int i = 0; i < endList.Count; i++) {
				ISprite sprite = endList[i];
				this.SpriteBatchDrawer.Effect = sprite.Effect;
				this.SpriteBatchDrawer.Begin();
				DrawSprite(sprite);
				this.SpriteBatchDrawer.End();
			}
			this.SpriteBatchDrawer.Effect = effect;
			endList.Clear();

			RenderAction.EndDraw();
		}
		private void DrawControl(IControl con) {
			// A control can be both custom-drawn and a sprite. CustomDraw runs first regardless of
			// visibility; the sprite draw follows only if its Visibility is Visible and the
			// control is Visible.
			if (con is ICustomDrawingSprite) {
				ICustomDrawingSprite cust = (ICustomDrawingSprite)con;
				cust.CustomDraw(Drawer);
			}
			if (con is ISprite) {
				ISprite sprite = (ISprite)con;
				if (sprite.Visibility == SpriteVisibility.Visible) {
					if (con.Visible) {
						DrawSprite(sprite);
					}
				}
			}
		}
		/// <summary>
		/// Draws the subtree depth-first, parent before children. A visible but disabled child is
		/// still drawn through DrawControl, but its own children are not. ElementAt walks Values in
		/// that collection's enumeration order.
		/// </summary>
		protected void RecursiveDraw(IControl control) {
			if (control.Visible && control.Enabled) {
				for (int i = 0; i < control.Controls.Count; i++) {
					IControl con = control.Controls.Values.ElementAt(i);
					DrawControl(con);
					RecursiveDraw(con);
				}
			}
		}
		//Resources
		protected bool disposed = false;
		/// <summary>
		/// The lock and disposed flag make repeated Dispose calls no-ops.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			lock (this) {
				if (!this.disposed) {
					if (disposing) {
						endList = null;
						if (SpriteBatchDrawer != null) { SpriteBatchDrawer.Dispose(); }
						graphicsDevice = null;
					}
					disposed = true;
				}
			}
		}
		public virtual void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected RasterizerState backupState;
		protected RasterizerState ScissorState = null;
		/// <summary>
		/// BeginScissorTesting saves the device's rasterizer state and EndScissorTesting restores
		/// it, so calls must pair up without nesting, because a second Begin overwrites the saved
		/// state. These calls act on the device directly, not on the drawer state that EndDraw
		/// uses, and the scissor rectangle is not restored.
		/// </summary>
		public void BeginScissorTesting(Rectangle scissor) {
			var device = Core.Instance.GraphicsDevice;
			backupState = device.RasterizerState;
			device.RasterizerState = this.ScissorState;
			device.ScissorRectangle = scissor;
		}

		public void EndScissorTesting() {
			var device = Core.Instance.GraphicsDevice;
			device.RasterizerState = backupState;
		}
	}
}
