/*
 * Holds the settings for a particle emitter: spawn area, size and velocity ranges, gravity,
 * colours, blend and depth states, lifetime, fade timing, and a texture loaded from a content
 * path. The constructor fills in defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Nucleus.Rendering;

namespace Nucleus
{
	public class ParticleEmitterProperties
	{
		protected string texturePlace;

		public ISpawnArea SpawnArea { get; set; }

		public float MinSize { get; set; }
		public float MaxSize { get; set; }

		public BlendState BlendState { get; set; }

		public DepthStencilState DepthStencil;


		public Color StartColor { get; set; }
		public Color EndColor { get; set; }

		public Vector3 MinLinearVelocity { get; set; }
		public Vector3 MaxLinearVelocity { get; set; }

		public Vector3 Gravity { get; set; }

		public Texture2D Texture { get; set; }
		public string TexturePlace
		{
			get { return this.texturePlace; }
			set
			{
				// Setting a path loads the texture through the content manager at once; null or
				// empty clears it.
				this.texturePlace = value;
				if (string.IsNullOrEmpty(this.texturePlace))
				{
					this.Texture = null;
				}
				else
				{
					this.Texture = Core.Instance.ContentManager.Load<Texture2D>(this.texturePlace);
				}
			}
		}

		public Vector3 LinearVelocityLoss { get; set; }

		public float MaxTime { get; set; }

		public float TimeToDefaultColor { get; set; }

		private float startFadeOutTime;
		/// <summary>
		/// Tempo em que eh comecado o efeito de "sumir", ou mudar para EndColor
		/// </summary>
		public float StartFadeOutTime
		{
			get { return this.startFadeOutTime; }
			set
			{
				this.startFadeOutTime = value;
				// Uses MaxTime as it stands now, so MaxTime must be set first; changing MaxTime
				// later leaves this difference stale.
				this.differenceFromFadeOutToEnd = this.MaxTime - this.StartFadeOutTime;
			}
		}


		private float differenceFromFadeOutToEnd;
		public float DifferenceFromFadeOutToEnd
		{
			get { return this.differenceFromFadeOutToEnd; }
		}

		public ParticleEmitterProperties()
		{
			this.DepthStencil = DepthStencilState.DepthRead;
			this.BlendState = BlendState.AlphaBlend;
			this.StartColor = Color.White;
			this.EndColor = Color.Transparent;


			// Each velocity axis ranges from -5 to 5.
			this.MinLinearVelocity = new Vector3(-5);
			this.MaxLinearVelocity = new Vector3(5);

			this.Gravity = new Vector3(0, -10, 0);

			// Order matters here: MaxTime 5 and then StartFadeOutTime 4 give a fade span of 1.
			this.MaxTime = 5;
			this.StartFadeOutTime = 4;
			this.TimeToDefaultColor = 0.5f;

			this.MinSize = 0.5f;
			this.MaxSize = 1.5f;
		}
	}
}
