/*
 * Computes screen-space ambient occlusion from the render manager's normal and screen targets in
 * three full-screen quad passes. The SSAO effect writes raw occlusion into Target using the
 * sixteen Samples offsets and a noise texture. SSAO_Final then blurs Target horizontally into
 * Target2, and a second SSAO_Final pass blurs vertically into whatever is bound after
 * SetRenderTarget(null), the back buffer. Effects and targets are created in the constructor and
 * released in Dispose.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
	public class SSAOPostProcessor : IPostProcessor
	{
		public Effect SSAOEffect; //contains the normal and random texture
		
		private Texture2D RandomTexture;
		public RenderTarget2D Target;

		private RenderTarget2D Target2;
		private Effect SSAO_Final;

		public bool Enabled { get; set; }

		public readonly Vector3[] Samples = new Vector3[]
			{	new Vector3(0.53812504f, 0.18565957f, -0.43192f), 
                new Vector3(0.13790712f, 0.24864247f, 0.44301823f),
                new Vector3(0.33715037f, 0.56794053f, -0.005789503f),
                new Vector3(-0.6999805f, -0.04511441f, -0.0019965635f),
                new Vector3(0.06896307f, -0.15983082f, -0.85477847f),
                new Vector3(0.056099437f, 0.006954967f, -0.1843352f),
                new Vector3(-0.014653638f, 0.14027752f, 0.0762037f),
                new Vector3(0.010019933f, -0.1924225f, -0.034443386f),
                new Vector3(-0.35775623f, -0.5301969f, -0.43581226f),
                new Vector3(-0.3169221f, 0.106360726f, 0.015860917f),
                new Vector3(0.010350345f, -0.58698344f, 0.0046293875f),
                new Vector3(-0.08972908f, -0.49408212f, 0.3287904f),
                new Vector3(0.7119986f, -0.0154690035f, -0.09183723f),
                new Vector3(-0.053382345f, 0.059675813f, -0.5411899f),
                new Vector3(0.035267662f, -0.063188605f, 0.54602677f),
                new Vector3(-0.47761092f, 0.2847911f, -0.0271716f)
			};


		public SSAOPostProcessor()
		{
			this.Enabled = true;
			RandomTexture = Core.Instance.ContentManager.Load<Texture2D>("shaders\\postprocess\\ssao\\noise");
			// Cloned because ContentManager hands out a shared cached instance, so the parameter
			// writes in Draw stay on this processor's copy.
			SSAOEffect = Core.Instance.ContentManager.Load<Effect>("shaders\\postprocess\\ssao\\SSAO").Clone();

			SSAO_Final = Core.Instance.ContentManager.Load<Effect>("shaders\\postprocess\\ssao\\SSAO_Final").Clone();

			var dev = Core.Instance.GraphicsDevice;
			var vp = dev.Viewport;
			var rtm = Core.Instance.IrisRenderManager.RenderTargetManager;

			// Sized from the viewport at construction. Draw recomputes halfPixel from the current
			// viewport but does not resize these targets.
			Target = rtm.MakeRenderTarget2D(vp.Width, vp.Height, SurfaceFormat.Color);
			Target2 = rtm.MakeRenderTarget2D(vp.Width, vp.Height, SurfaceFormat.Color);
		}

		public bool NeedNormal { get { return true; } }


		public void Draw(IIrisRenderManager render, ICamera3D Camera)
		{

			SSAOEffect.Parameters["Samples"].SetValue(Samples);
			var dev = Core.Instance.GraphicsDevice;

			var vp = dev.Viewport;
			// Half a texel in UV units: a 1280×720 viewport gives (0.5/1280, 0.5/720), about
			// (0.00039, 0.00069). pixelSize below is twice that.
			var halfPixel = new Vector2(0.5f / vp.Width, 0.5f / vp.Height);

			SSAOEffect.Parameters["HalfPixel"].SetValue(halfPixel);
			SSAOEffect.Parameters["normalTexture"].SetValue(render.RenderTargetManager.GetNormalTarget());
			SSAOEffect.Parameters["randomTexture"].SetValue(RandomTexture);
			SSAOEffect.Parameters["screenTexture"].SetValue(render.RenderTargetManager.GetScreenTarget());

			dev.SetRenderTarget(Target);

			SSAOEffect.CurrentTechnique.Passes[0].Apply();
			Quad.DrawFullQuad();

			// Unbinding Target lets the next pass sample it as ssaoTexture.
			dev.SetRenderTarget(null);

			var pixelSize = new Vector2(1.0f / vp.Width, 1.0f / vp.Height);

			SSAO_Final.Parameters["PixelSize"].SetValue(pixelSize);
			SSAO_Final.Parameters["HalfPixel"].SetValue(halfPixel);
			SSAO_Final.Parameters["screenTexture"].SetValue(render.RenderTargetManager.GetScreenTarget());
			SSAO_Final.Parameters["ssaoTexture"].SetValue(Target);
			SSAO_Final.Parameters["depthTexture"].SetValue(render.RenderTargetManager.GetNormalTarget());
			// First blur pass: it steps one texel along X and reads the raw occlusion from Target.
			SSAO_Final.Parameters["BlurDirection"].SetValue(new Vector2(pixelSize.X, 0));
			SSAO_Final.Parameters["secondPass"].SetValue(false);
			dev.SetRenderTarget(Target2);
			SSAO_Final.CurrentTechnique.Passes[0].Apply();

			// Set after Apply and before the draw, so samplers 0 to 2 use point filtering with
			// clamping for this quad.
			dev.SamplerStates[0] = SamplerState.PointClamp;
			dev.SamplerStates[1] = SamplerState.PointClamp;
			dev.SamplerStates[2] = SamplerState.PointClamp;
			Quad.DrawFullQuad();
			dev.SetRenderTarget(null);


			// The second blur pass steps along Y and reads the horizontally blurred Target2. With
			// no target bound, it draws to the back buffer.
			SSAO_Final.Parameters["secondPass"].SetValue(true);
			SSAO_Final.Parameters["ssaoTexture"].SetValue(Target2);
			SSAO_Final.Parameters["BlurDirection"].SetValue(new Vector2(0, pixelSize.Y));
			SSAO_Final.CurrentTechnique.Passes[0].Apply();
			Quad.DrawFullQuad();
		}

		public void Dispose()
		{
			// Each resource is checked before disposal, so calling Dispose again disposes nothing
			// twice. RandomTexture is not disposed here because it came from the ContentManager.
			if (!Target.IsDisposed)
				Target.Dispose();

			if (!Target2.IsDisposed)
				Target2.Dispose();

			if (!SSAO_Final.IsDisposed)
				SSAO_Final.Dispose();

			if (!SSAOEffect.IsDisposed)
				SSAOEffect.Dispose();

			if (!SSAO_Final.IsDisposed)
				SSAO_Final.Dispose();
		}

		/// <summary>
		/// Empty, so no rendering option changes this processor.
		/// </summary>
		public void ApplyOptions(RenderingOptions options)
		{
			
		}
	}
}
