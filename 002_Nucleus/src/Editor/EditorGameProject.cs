/*
 * Holds an editor project's name, folder, file, rendering type and file list, each marked
 * NSerialize; the file list starts as an empty collection and only this class or subclasses can
 * replace it.
 */
using Nucleus.Editor;
using System.Collections.Specialized;


namespace Nucleus.Editor
{
	public class EditorGameProject
	{
		[NSerialize]
		public StringCollection ProjectFiles
		{
			get;
			protected set;
		}
		[NSerialize]
		public string GameName
		{
			get;
			set;
		}
		[NSerialize]
		public string FolderPlace
		{
			get;
			set;
		}
		[NSerialize]
		public string FilePlace
		{
			get;
			set;
		}
		[NSerialize]
		public RenderingType RenderingSystem
		{
			get;
			set;
		}


		public EditorGameProject()
        {
            ProjectFiles = new StringCollection();
        }
	}
}
