using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
	/// <summary>
	/// This is a helping struct to dispose a "Texture". The framework doesn't return a disposable object when loading a texture
	/// </summary>
	public struct ContentHolder : INDisposable
	{

		public IDisposable Disposable;

		/// <summary>
		/// Wraps a loaded asset so it can be disposed through INDisposable.
		/// </summary>
		public ContentHolder(IDisposable disp)
		{
			this.Disposable = disp;
		}
		public bool IsDisposed
		{
			get
			{
				if (this.Disposable == null)
				{
					return true;
				}
				if (this.Disposable is Texture2D)
				{
					return ((Texture2D)this.Disposable).IsDisposed;
				}
				// Anything other than a texture counts as disposed, so Dispose never releases it.
				return true;
			}
		}


		public void Dispose()
		{
			if(!this.IsDisposed)
			this.Disposable.Dispose();
		}
	}
}
