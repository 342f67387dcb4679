/*
 * Extends the XNA ContentManager so textures, fonts and models can also be read from raw files,
 * most of them cached in LoadedFromStreams. Load<T> dispatches on the extension, then on the
 * requested type. .ntex and JPEG names are read from files, and Texture2D falls back to image
 * files when the pipeline fails. NucleusFont and NucleusModel go to their own readers, and
 * everything else goes to the base pipeline. Every file opened, .xnb included, passes through
 * ResolvePath. Load, language files and audio hold a static lock from LockContent, and models can
 * also be read on the thread pool while late callers wait in CurrentlyLoading.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
	/// <summary>
	/// Content manager that adds a cache of assets built from streams, keyed by lowercased path
	/// with '/' separators and without extension, on top of the XNA content pipeline.
	/// </summary>
	public class NContentManager : Microsoft.Xna.Framework.Content.ContentManager
	{
		/// <summary>
		/// Holds NucleusModel, NucleusFont, OnDemandTexture and ContentHolder-wrapped images; each
		/// reader casts the entry to its own type, so one key requested as two kinds throws
		/// InvalidCastException. Disposed entries stay until their key is loaded again.
		/// </summary>
		protected Dictionary<string, Nucleus.INDisposable> LoadedFromStreams;
		/// <summary>
		/// Keys of models being read on the thread pool, each with the callbacks of callers who
		/// asked while that read was running.
		/// </summary>
		protected Dictionary<string, List<OnLoadHolder>> CurrentlyLoading;

		public Nucleus.INucleusModelReader ModelReader { get; set; }

		/// <summary>
		/// Tried in this order when the pipeline cannot load a Texture2D.
		/// </summary>
		public readonly string[] AccetableTextureFormats = new string[] { ".png", ".jpg", ".jpeg", ".gif" };

		/// <summary>
		/// Serializes LoadFromImage on this instance, apart from the static content lock.
		/// </summary>
		private object imageLock = new object();
		/// <summary>
		/// Static, so LockContent excludes across every instance of this manager.
		/// </summary>
		new private static object Object = new object();

		/// <summary>
		/// Reached through reflection into MonoGame's internal threading class: the UI thread id
		/// here, and below the method that runs work queued for that thread.
		/// </summary>
		private static readonly System.Reflection.FieldInfo uiThreadId = typeof(Microsoft.Xna.Framework.Game).Assembly
			.GetType("Microsoft.Xna.Framework.Threading").GetField("_mainThreadId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		private static readonly System.Reflection.MethodInfo runUIThreadWork = typeof(Microsoft.Xna.Framework.Game).Assembly
			.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

		/// <summary>
		/// Takes the lock shared by Load, language files and audio, released when the result is
		/// disposed. MonoGame makes GPU resources on its UI thread only, so a loader on another
		/// thread that holds the lock may be waiting for the UI thread: while the UI thread waits
		/// for the lock, it runs that queued work.
		/// </summary>
		protected static IDisposable LockContent()
		{
			if (Environment.CurrentManagedThreadId == (int)uiThreadId.GetValue(null))
			{
				// Waits in 1 ms tries so queued UI work can run between attempts.
				while (!System.Threading.Monitor.TryEnter(Object, 1))
				{
					runUIThreadWork.Invoke(null, null);
				}
			}
			else
			{
				System.Threading.Monitor.Enter(Object);
			}
			// Monitor is reentrant, so nested calls on one thread work as long as each returned
			// ContentLock is disposed once, as the using blocks do.
			return new ContentLock();
		}

		private sealed class ContentLock : IDisposable
		{
			public void Dispose()
			{
				System.Threading.Monitor.Exit(Object);
			}
		}

		/// <summary>
		/// Core.Instance must already exist for its service provider; assets live under "Content"
		/// and models are read by NucleusModelReaderWP7 unless ModelReader is replaced.
		/// </summary>
		public NContentManager()
			: base(Core.Instance.ServiceProvider, "Content")
		{
			LoadedFromStreams = new Dictionary<string, Nucleus.INDisposable>();
			ModelReader = new Nucleus.NucleusModelReaderWP7();

			CurrentlyLoading = new Dictionary<string, List<OnLoadHolder>>();
		}

		/// <summary>
		/// After the pipeline releases its own assets, every cached stream-built entry is disposed
		/// and the cache emptied.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				for (int i = 0; i < LoadedFromStreams.Values.Count; i++)
				{
					var item = LoadedFromStreams.Values.ElementAt(i);
					item.Dispose();
				}

				
				LoadedFromStreams.Clear();
			}
		}

		public override T Load<T>(string assetName)
		{
			return Load<T>(assetName, null, null);
		}

		public static readonly Type ModelType = typeof(Microsoft.Xna.Framework.Graphics.Model);

		/// <summary>
		/// The load runs on the calling thread, and the callback, if any, is called once with the
		/// asset and the caller's state before this returns.
		/// </summary>
		public virtual T Load<T>(string assetName, SetObject2 OnLoad, object state)
		{
			return Load<T>(assetName, OnLoad, state, false);
		}
		
		/// <summary>
		/// Dispatch runs under the content lock, checking the lowercased name's extension before
		/// the requested type. Load&lt;Texture2D&gt;("UI/Bg.jpg") goes straight to LoadFromImage,
		/// while Load&lt;Texture2D&gt;("UI/Bg") tries the pipeline, then UI/Bg.png, .jpg, .jpeg and
		/// .gif.
		/// </summary>
		protected virtual T Load<T>(string assetName, SetObject2 OnLoad, object state, bool multi)
		{
			using (LockContent())
			{
				string fixAssetName = assetName.ToLower();
				var classType = typeof(T);
				var texType = typeof(Microsoft.Xna.Framework.Graphics.Texture2D);
				var fontType = typeof(NucleusFont);
				var modelType = typeof(Nucleus.NucleusModel);

				#region ntex
				if (fixAssetName.EndsWith(".ntex"))
				{
					//Handle ntex path
					string path = System.IO.Path.Combine(RootDirectory, assetName);
					// .ntex files are read fresh on each call with no cache entry; T must be a
					// type the texture casts to.
					using (var stream = OpenContentFile(path))
					{
						var t2d = NucleusTexture2DProcessor.Read(stream) ;
						if (OnLoad != null)
							OnLoad(t2d, state);
						return (T)(object)t2d;
					}

				} 
				#endregion

				#region Normal textures
				else if (fixAssetName.EndsWith(".jpeg") || fixAssetName.EndsWith(".jpg"))
				{
					// LoadFromImage calls OnLoad itself.
					var texture = LoadFromImage(assetName, OnLoad, state);
					return (T)(object)texture;
				}
				//Handle Texture2D path
				else if (classType == texType)
				{
					#region normal loading
					try
					{
						// On success the result is dropped and control falls to the base.Load at
						// the end, which returns the asset the pipeline just cached and runs
						// OnLoad.
						base.Load<T>(assetName); 
					}
					#endregion

					#region on fail, load from image
					catch (Microsoft.Xna.Framework.Content.ContentLoadException e)
					{
						// Each extension's failure is swallowed; the first that opens and decodes
						// wins, and if none does the pipeline's exception is rethrown.
						for (int i = 0; i < AccetableTextureFormats.Length; i++)
						{
							string s = AccetableTextureFormats[i];

							try
							{
								var texture = LoadFromImage(assetName + s, OnLoad, state);
								return (T)(object)texture;
							}
							catch (Exception)
							{
							}
						}
						throw e;
					}
					#endregion
				}
				#endregion

				#region nf
				else if (classType == fontType)
				{
					var font = LoadFont(assetName);
					if (OnLoad != null)
						OnLoad(font, state);
					return (T)(object)font;
				} 
				#endregion

				#region nm
				else if (classType == modelType)
				{
					// A blocking read with default options; it neither checks nor feeds the
					// callbacks waiting in CurrentlyLoading.
					var model = LoadNucleusModel(assetName, NucleusModelLoadOptions.DefaultOptions);
					if (OnLoad != null)
						OnLoad(model, state);
					return (T)(object)model;
				} 
				#endregion
				

				// Types not handled above, and a Texture2D the pipeline loaded in the try, end up
				// here.
				var t = base.Load<T>(assetName);
				if (OnLoad != null)
				{
					OnLoad(t, state);
				}
				return t;
			}
		}

		#region Paths
		/// <summary>
		/// Asset names in the code mix '\' and '/' and letter case ("UI" and "ui"), while the file
		/// system may be case-sensitive. Every content file this manager opens goes through here:
		/// separators become '/', and each part of the path that does not exist as written is
		/// matched, ignoring case, against the entries that do exist (relative paths start from
		/// the title location, as TitleContainer reads them). A part with no match is kept as
		/// written, so opening it reports the missing file.
		/// </summary>
		public virtual string ResolvePath(string path)
		{
			string normalized = path.Replace('\\', '/');
			string basePath = System.IO.Path.IsPathRooted(normalized) ? string.Empty : AppContext.BaseDirectory;
			string[] parts = normalized.Split('/');
			string resolved = string.Empty;

			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				// Empty, "." and ".." parts are kept as written; empty parts come from a leading
				// or doubled separator.
				if (part.Length > 0 && part != "." && part != "..")
				{
					string directory = System.IO.Path.Combine(basePath, resolved);
					string candidate = System.IO.Path.Combine(directory, part);
					// A directory is scanned only when the part is missing as written and its
					// parent exists, and among names differing only in case the first enumerated
					// wins. With content/ui/button.png on disk, "Content\UI\Button.png" becomes
					// "content/ui/button.png".
					if (!System.IO.File.Exists(candidate) && !System.IO.Directory.Exists(candidate) && System.IO.Directory.Exists(directory))
					{
						foreach (var entry in System.IO.Directory.EnumerateFileSystemEntries(directory))
						{
							string name = System.IO.Path.GetFileName(entry);
							if (string.Equals(name, part, StringComparison.OrdinalIgnoreCase))
							{
								part = name;
								break;
							}
						}
					}
				}
				// The first part stands alone, so "/a" (parts "" and "a") stays "/a" and a
				// relative path gains no leading '/'.
				resolved = (i == 0) ? part : resolved + "/" + part;
			}

			return resolved;
		}

		/// <summary>
		/// Opens a content file by a path that already includes the root directory.
		/// </summary>
		protected System.IO.Stream OpenContentFile(string path)
		{
			return StreamUtil.OpenFileOnContent(ResolvePath(path));
		}

		/// <summary>
		/// The pipeline's own loads (XNB files) go through ResolvePath too.
		/// </summary>
		protected override System.IO.Stream OpenStream(string assetName)
		{
			// Missing files and folders become ContentLoadException, the one exception Load's
			// Texture2D fallback catches.
			try
			{
				return OpenContentFile(System.IO.Path.Combine(RootDirectory, assetName) + ".xnb");
			}
			catch (System.IO.FileNotFoundException e)
			{
				throw new Microsoft.Xna.Framework.Content.ContentLoadException("The content file was not found.", e);
			}
			catch (System.IO.DirectoryNotFoundException e)
			{
				throw new Microsoft.Xna.Framework.Content.ContentLoadException("The directory was not found.", e);
			}
		}
		#endregion

		#region special loads
		#region Nucleus Model
		public virtual bool IsNucleusModelExtracted(string modelPlace)
		{
			// Path is root + place with a trailing .7z removed and .nm added when absent:
			// "cars/red.7z" becomes Content/cars/red.nm.
			string fixMP = System.IO.Path.Combine(RootDirectory, modelPlace);
			if (fixMP.ToLower().EndsWith(".7z"))
			{
				fixMP = fixMP.Remove(fixMP.Length - 3, 3);
			}
			string lowP = fixMP.ToLower();
			if (!lowP.EndsWith(".nm"))
			{
				fixMP += ".nm";
			}

			return ModelReader.IsNucleusModelExtracted(fixMP);
		}
		public virtual void ExtractNucleusModel(string modelPlace)
		{
			string fixMP = System.IO.Path.Combine(RootDirectory, modelPlace);
			if (fixMP.ToLower().EndsWith(".7z"))
			{
				fixMP = fixMP.Remove(fixMP.Length - 3, 3);
			}
			string lowP = fixMP.ToLower();
			if (!lowP.EndsWith(".nm"))
			{
				fixMP += ".nm";
			}


			ModelReader.ExtractNucleusModel(fixMP);
		}
		public virtual NucleusModel LoadNucleusModel(string modelPlace, NucleusModelData data, SetObject2 onload, object state)
		{
			string fixMP = System.IO.Path.Combine(RootDirectory, modelPlace);
			if (fixMP.ToLower().EndsWith(".7z"))
			{
				fixMP = fixMP.Remove(fixMP.Length - 3, 3);
			}
			string lowP = fixMP.ToLower();
			if (!lowP.EndsWith(".nm"))
			{
				fixMP += ".nm";
			}

			bool fromDispose = false;
			// lowP is taken before .nm is added, so "cars/red" and "cars/red.nm" are separate
			// cache entries; a live entry is returned, a disposed one is replaced below.
			if (LoadedFromStreams.ContainsKey(lowP))
			{
				var model = (NucleusModel)LoadedFromStreams[lowP];
				if (!model.IsDisposed)
				{
					if (onload != null)
					{
						onload(LoadedFromStreams[lowP], state);
					}
					return model;
				}
				fromDispose = true;
			}

			// Built from the supplied data plus a description of the file to open.
			var nModel = ModelReader.MakeNucleusModel(data, new NucleusFileStream() { FileMode = System.IO.FileMode.Open, FileName = fixMP });

			if (fromDispose)
			{
				LoadedFromStreams[lowP] = nModel;
			}
			else
			{
				LoadedFromStreams.Add(lowP, nModel);
			}


			// OnLoad runs only when the new model is not disposed; the model is returned either
			// way.
			if (!nModel.IsDisposed)
			{
				if (onload != null)
				{
					onload(nModel, state);
				}
				return nModel;
			}
			
			return nModel;
		}
		public virtual NucleusModel LoadNucleusModel(string modelPlace, NucleusModelLoadOptions options, SetObject2 onload, object state)
		{
			string fixMP = System.IO.Path.Combine(RootDirectory, modelPlace);
			if (fixMP.ToLower().EndsWith(".7z"))
			{
				fixMP = fixMP.Remove(fixMP.Length - 3, 3);
			}
			string lowP = fixMP.ToLower();
			if (!lowP.EndsWith(".nm"))
			{
				fixMP += ".nm";
			}

			bool fromDispose = false;
			if (LoadedFromStreams.ContainsKey(lowP))
			{
				var model = (NucleusModel)LoadedFromStreams[lowP];
				if (!model.IsDisposed)
				{
					if (onload != null)
					{
						onload(model, state);
					}
					return model;
				}
				fromDispose = true;
			}
			//If other thread is currently loading it (a disposed one too), lets wait
			if (CurrentlyLoading.ContainsKey(lowP))
			{
				CurrentlyLoading[lowP].Add(new OnLoadHolder(onload, state));
				return null;
			}

			// Registered before queuing so callers arriving meanwhile join this list instead of
			// starting a second read.
			CurrentlyLoading.Add(lowP, new List<OnLoadHolder>());

			// On a pool thread: read, cache, run this caller's callback, then each waiting one in
			// order, then drop the in-flight entry; all callbacks run on that pool thread.
			System.Threading.ThreadPool.QueueUserWorkItem((ob) =>
			{
				var nModel = ModelReader.LoadNucleusModel(fixMP, options);

				if (fromDispose)
				{
					LoadedFromStreams[lowP] =nModel;
				}
				else
				{
					LoadedFromStreams.Add(lowP, nModel);
				}

				if (onload != null)
				{
					onload(nModel, state);
				}

				var cloned = CurrentlyLoading[lowP];
				for (int i = 0; i < cloned.Count; i++)
				{
					var pending = cloned[i];
					if (pending.OnLoad != null)
					{
						pending.OnLoad(nModel, pending.State);
					}
				}
				CurrentlyLoading.Remove(lowP);
				
			});

			return null;
		}

		protected virtual void mt_LoadNucleusModel(object state)
		{

		}

		public virtual NucleusModel LoadNucleusModel(string modelPlace, NucleusModelLoadOptions options)
		{
			string fixMP = System.IO.Path.Combine(RootDirectory, modelPlace);
			if (fixMP.ToLower().EndsWith(".7z"))
			{
				fixMP = fixMP.Remove(fixMP.Length - 3, 3);
			}
			string lowP = fixMP.ToLower();
			if (!(fixMP.ToLower().EndsWith(".nm")))
			{
				fixMP += ".nm";
			}


			// This blocking variant checks only the cache, not CurrentlyLoading, and runs no
			// callbacks.
			bool fromDispose = false;
			if (LoadedFromStreams.ContainsKey(lowP))
			{
				var model = (NucleusModel)LoadedFromStreams[lowP];
				if (!model.IsDisposed)
				{
					return model;
				}
				fromDispose = true;
			}

			var nModel = ModelReader.LoadNucleusModel(fixMP, options);
			if (fromDispose)
			{
				LoadedFromStreams[lowP] = nModel;
			}
			else
			{
				LoadedFromStreams.Add(lowP, nModel);
			}

			return nModel;
		}

		public virtual NucleusModelData LoadNucleusModelData(string modelPlace, NucleusModelLoadOptions options)
		{
			// Locks this instance rather than the content lock; data is read anew on each call and
			// not cached.
			lock (this)
			{

				string fixMP = System.IO.Path.Combine(RootDirectory, modelPlace);
				if (fixMP.ToLower().EndsWith(".7z"))
				{
					fixMP = fixMP.Remove(fixMP.Length - 3, 3);
				}
				if (!fixMP.ToLower().EndsWith(".nm"))
				{
					fixMP += (".nm");
				}


				return ModelReader.LoadNucleusModelData(fixMP, options);
			}
		}
		#endregion

		public virtual void GetFixedPath(string path, string extension, out string fixedPath)
		{
			string fixMP = System.IO.Path.Combine(RootDirectory, path);
			string lowP = fixMP.ToLower();
			// A path already starting with the root, ignoring case, is returned as is with no
			// extension added. Otherwise the extension is appended unless the lowercased path ends
			// with it as given, so ("a.X", ".X") gives Content/a.X.X.
			if (path.ToLower().StartsWith(RootDirectory.ToLower()))
			{
				fixedPath = path;
				return;
			}
		

			if (!lowP.EndsWith(extension))
			{
				fixMP += (extension);
			}

			fixedPath = fixMP;

		}

		public virtual LanguageFile LoadLanguageFile(string langPlace)
		{
			using (LockContent())
			{
				string fixMP = System.IO.Path.Combine(RootDirectory, langPlace);

				// Not cached: each call opens and deserializes the file again.
				if (!fixMP.ToLower().ToLower().EndsWith(".nlang"))
				{
					fixMP += ".nlang";
				}

				using (var stream = OpenContentFile(fixMP))
				{
					return Nucleus.LanguageFile.Deserialize(stream);
				}

			}
		}

		public virtual Microsoft.Xna.Framework.Audio.SoundEffect LoadSoundEffect(string fxPlace)
		{
			using (LockContent())
			{
				// Delegates to Core's AudioManager, only wrapped in the content lock.
				return Core.Instance.AudioManager.LoadSoundEffect(fxPlace);
			}
		}

		public virtual Microsoft.Xna.Framework.Media.Song LoadSong(string fxPlace)
		{
			using (LockContent())
			{
				return Core.Instance.AudioManager.LoadSong(fxPlace);
			}
		}

		public virtual OnDemandTexture LoadTexture(string texPlace, int resolution)
		{
			// Key is lowercased with '/' separators and the extension removed, e.g. "UI\Icon.ntex"
			// becomes "ui/icon"; Replace strips every occurrence of the extension text, not only
			// the trailing one.
			string fixTP = texPlace.ToLower().Replace('\\', '/');
			var extension = System.IO.Path.GetExtension(fixTP);

			if (!string.IsNullOrEmpty(extension))
			{
				fixTP = fixTP.Replace(extension, "");
			}

			if (LoadedFromStreams.ContainsKey(fixTP))
			{
				var odt = (OnDemandTexture)LoadedFromStreams[fixTP];
				if (!odt.IsDisposed)
				{
					return odt;
				}
			}

			// The file path keeps texPlace as given, adding .ntex only when there is no extension;
			// this method takes neither lock.
			string absolutePath = System.IO.Path.Combine(RootDirectory, texPlace);

			if (string.IsNullOrEmpty(extension))
			{
				absolutePath += ".ntex";
			}

			// The stream is handed to OnDemandTexture and not closed here.
			var stream = OpenContentFile(absolutePath);

			var nOdt = new OnDemandTexture(stream, resolution);

			// A disposed texture with this key is replaced.
			LoadedFromStreams[fixTP] = nOdt;

			return nOdt;
		}

		#region Images
		public virtual Microsoft.Xna.Framework.Graphics.Texture2D LoadFromImage(string imagePlace, SetObject2 OnLoad, object state)
		{
			lock (imageLock) 
			{
				string fName = imagePlace.ToLower().Replace('\\', '/');
				var fextension = System.IO.Path.GetExtension(fName);

				if (!string.IsNullOrEmpty(fextension))
				{
					fName = fName.Replace(fextension, "");
				}

				// Keys have the same form as LoadTexture's and LoadFont's, so an image and an
				// on-demand texture or font of the same name share one entry.
				if (LoadedFromStreams.ContainsKey(fName))
				{
					var holder = (ContentHolder)LoadedFromStreams[fName];

					//If disposed, load it again, if not, just return it.
					if (!holder.IsDisposed)
					{
						if (OnLoad != null)
						{
							OnLoad(holder.Disposable, state);
						}
						return (Microsoft.Xna.Framework.Graphics.Texture2D)holder.Disposable;
					}
				}

				string path = System.IO.Path.Combine(this.RootDirectory, imagePlace);
				System.IO.Stream stream = OpenContentFile(path);
				using (stream)
				{
					// Decoded on Core.Instance.GraphicsDevice; the stream closes when the using
					// block ends.
					var texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(Core.Instance.GraphicsDevice, stream);

					if (LoadedFromStreams.ContainsKey(fName))
					{
						// A key present at this point holds a disposed holder, which is replaced.
						LoadedFromStreams[fName] = new ContentHolder(texture);
					}
					else
					{
						LoadedFromStreams.Add(fName, new ContentHolder(texture));
					}

					if (OnLoad != null)
					{
						OnLoad(texture, state);
					}

					return texture;
				}

			}
		} 
		#endregion
		#region Font
		public virtual Nucleus.NucleusFont LoadFont(string place)
		{
			string loweredPlace = place.ToLower().Replace('\\', '/');

			var extension = System.IO.Path.GetExtension(loweredPlace);

			if (string.IsNullOrEmpty(extension))
			{
				// .nf is added only to the file name; the key stays without extension.
				place += ".nf";
			}
			else
			{
				loweredPlace = loweredPlace.Replace(extension, "");
			}
			

			bool fromDispose = false;

			if (LoadedFromStreams.ContainsKey(loweredPlace))
			{
				// Set whenever the key exists; a live font returns just below, so reaching the
				// read means a disposed entry gets overwritten.
				fromDispose = true;
				var contentHolder = (Nucleus.NucleusFont)LoadedFromStreams[loweredPlace];
				if (!contentHolder.IsDisposed)
				{
					return contentHolder;
				}
			}

			using (var stream = OpenContentFile(System.IO.Path.Combine(RootDirectory, place)))
			{
				var font = Nucleus.NucleusFontProcessor.Read(stream);
				if (fromDispose)
				{
					LoadedFromStreams[loweredPlace] = font;
				}
				else
				{
					LoadedFromStreams.Add(loweredPlace, font);
				}
				return font;
			}
		} 
		#endregion
		#endregion
	}
}
