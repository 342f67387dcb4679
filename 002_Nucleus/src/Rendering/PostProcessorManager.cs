using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Nucleus.Rendering
{
    /// <summary>
    /// RenderPipeline Post Processors manager
    /// </summary>
    public class PostProcessorManager : IPostProcessorManager
    {
        /// <summary>
        /// All of the added post processers
        /// </summary>
        private List<IPostProcessor> PostProcessors;
        private RenderingOptions options;

        /// <summary>
        /// Processors set this flag once options are applied to them; removing one never
        /// clears it.
        /// </summary>
        private bool needsNormal = false;
        public bool NeedsNormal
        {
            get
            {
                return needsNormal;
            }
        }

        /// <summary>
        /// Constructor for a standard post processor manager
        /// </summary>
        public PostProcessorManager()
        {
            this.PostProcessors = new List<IPostProcessor>();
        }

        /// <summary>
        /// Add a postprocessor
        /// </summary>
        /// <param name="processor"></param>
        public void AddPostProcessor( IPostProcessor processor )
        {
            // Options are applied on add only once some have been given; before that, ApplyOptions
            // passes them on to processors already in the list.
            if ( options != null )
            {
                processor.ApplyOptions( options );
                if ( processor.NeedNormal == true )
                {
                    needsNormal = true;
                }
            }
            this.PostProcessors.Add( processor );
        }

        /// <summary>
        /// Remove postprocessor
        /// </summary>
        /// <param name="processor"></param>
        public void RemovePostProcessor( IPostProcessor processor )
        {
            this.PostProcessors.Remove( processor );
        }

        /// <summary>
        /// Draw the  post processors
        /// </summary>
        /// <param name="render"></param>
        /// <param name="camera"></param>
        public void Draw( IIrisRenderManager render, ICamera3D camera )
        {
            // RenderToTarget stays true if any enabled processor drew this frame and becomes false
            // when none did.
            bool drawn = false;
            for ( int i = 0; i < PostProcessors.Count; i++ )
            {
                IPostProcessor processor = PostProcessors[i];
                if ( processor.Enabled )
                {
                    processor.Draw( render, camera );
                    renderToTarget = true;
                    drawn = true;
                }
            }
            if ( drawn == false )
            {
                renderToTarget = false;
            }
        }

        protected bool renderToTarget = false;
        public bool RenderToTarget
        {
            get {
                return renderToTarget;
            }
        }

        /// <summary>
        /// Apply out options throughout all
        /// </summary>
        /// <param name="options"></param>
        public void ApplyOptions( RenderingOptions options )
        {
            // Stored so processors added later receive the same options.
            this.options = options;
            for ( int i = 0; i < PostProcessors.Count; i++ )
            {
                IPostProcessor processor = PostProcessors[i];
                processor.ApplyOptions( options );
                if ( processor.NeedNormal == true )
                {
                    needsNormal = true;
                }
            }
        }

        public void Reset()
        {
            for ( int i = 0; i < this.PostProcessors.Count; i++ )
            {
                var p = this.PostProcessors[i];
                // The manager disposes every processor it holds, so callers must not keep using
                // them after Reset.
                p.Dispose();
            }
            this.PostProcessors.Clear();
            // Capacity 0 releases the list's backing storage as well as its items.
            this.PostProcessors.Capacity = 0;
            needsNormal = false;
        }
    }
}
