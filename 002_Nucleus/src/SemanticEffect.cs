/*
 * Wraps an Effect and, once at construction, finds its parameters by semantic (world, view,
 * projection, diffusemap) and its techniques by name (ambient, directional). Both are matched in
 * lowercase. UpdateData and UpdateMaterial then write only to the parameters that were found, so
 * an effect lacking a semantic is left unchanged. DrawingActor raises OnDrawingActor so
 * subscribers can act just before an actor is drawn.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
	/// <summary>
	/// An <see cref="Effect"/> and tags of different semantics.
	/// </summary>
	public class SemanticEffect
	{

		public Effect Effect;
		public EffectParameter WorldParameter;
		public EffectParameter ViewParameter;
		public EffectParameter ProjectionParameter;
		public EffectParameter DiffuseMapParameter;

		public EffectTechnique Ambient;
        public EffectTechnique Directional;

        public EffectParameterCollection Parameters { get { return Effect.Parameters; } }

        public event SetIActor OnDrawingActor;

		
		/// <summary>
		/// Creates a new <see cref="SemanticEffect"/>
		/// </summary>
		/// <param name="fx">The effect whose parameters and techniques are tagged.</param>
		public SemanticEffect(Effect fx)
		{
			this.Effect = fx;
			for (int a = 0; a < fx.Parameters.Count; a++) {
				EffectParameter param = fx.Parameters[a];
				// Lowercasing means "WORLD" and "World" both match; if several parameters share a
				// semantic, the last one in the collection is kept.
				string s = param.Semantic.ToLower();
				
				if (s == "world") {
					WorldParameter = param;
				}
				else if (s == "view") {
					ViewParameter = param;
				}
				else if (s == "projection") {
					ProjectionParameter = param;
				}
				else if (s == "diffusemap") {
					DiffuseMapParameter = param;
				}
			}
			
			for (int a = 0; a < fx.Techniques.Count; a++) {
				EffectTechnique tech = fx.Techniques[a];
				// As with parameters, the match ignores case, and a later technique with the same
				// name replaces an earlier one.
				string s = tech.Name.ToLower();
				
				if (s == "ambient") {
					Ambient = tech;
				}
                else if(s == "directional") {
                    Directional = tech;
                }
				
			}
			
		}

        public void DrawingActor(IActor actor) {
            if (OnDrawingActor != null) {
                OnDrawingActor(actor);
            }
        }
		
		/// <summary>
		/// Updates data into the underlying <see cref="Effect"/> required for rendering.
		/// </summary>
		public void UpdateData(Matrix? world, ref Matrix view, ref Matrix projection)
		{
			// World is written only when a value is given, while view and projection are written
			// whenever their parameters exist.
			if (WorldParameter != null && world.HasValue) {
				WorldParameter.SetValue(world.Value);
			}
			if (this.ViewParameter != null) {
				ViewParameter.SetValue(view);
			}
			if (ProjectionParameter != null) {
				ProjectionParameter.SetValue(projection);
			}

            
			
		}
		
		/// <summary>
		/// The material must not be null when a diffusemap parameter was found, because its
		/// DiffuseTexture is read.
		/// </summary>
		public void UpdateMaterial(RenderingMaterial material) {
			if (DiffuseMapParameter != null) {
				DiffuseMapParameter.SetValue(material.DiffuseTexture);
			}
			
		}

		
	}
}
