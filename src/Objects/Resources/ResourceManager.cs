/*
 * Turns each .xml metafile in a folder tree into a Resource that registers its ID in the shared
 * namespace.
 */
using System.IO;

namespace GCS.Objects.Resources
{
	/// <summary>
	/// Tracks and loads resources.
	/// </summary>
	public class ResourceManager
	{
		private const string RESEXT = "xml";
		private IDNamespace myNamespace;

		public ResourceManager(string path)
		{
			myNamespace = new IDNamespace();
		}

		public void SearchDirectory(string dir)
		{
			if (Directory.Exists(dir))
			{
				foreach (string strDirectory in Directory.GetDirectories(dir))
				{
					// Subfolders load first, so when two metafiles suggest one ID, the subfolder's
					// keeps it and the other gets a generated one.
					SearchDirectory(strDirectory);
				}
				foreach (string strFile in Directory.GetFiles(dir, "*." + RESEXT))
				{
					ProcessFile(strFile);
				}
			}
			else
			{
				throw new DirectoryNotFoundException("Directory " + dir + " does not exist and cannot be searched for resource files");
			}
		}

		private void ProcessFile(string resfile)
		{
			// The Resource stays reachable as the owner stored in myNamespace, so the result
			// needn't be kept.
			new Resource(resfile, this);
		}

		public IDNamespace Namespace
		{
			get
			{
				return myNamespace;
			}
		}
	}
}
