/*
 * Loads each image file once and returns the same Image object for later requests with the same
 * path.
 */
using System;
using System.Collections;
using System.Drawing;
namespace GCS.Objects.Resources
{
	/// <summary>
	/// Caches images loaded from files, keyed by path.
	/// </summary>
	public class ImageCache
	{

		private Hashtable tblPictures;

		public ImageCache()
		{
			tblPictures = new Hashtable();
		}

		public Image GetImage(string path)
		{
			if (tblPictures.Contains(path))
			{
				return (Image)tblPictures[path];
			}
			else
			{
				// If loading throws, nothing is cached and the next call tries again.
				Image img = System.Drawing.Image.FromFile(path);
				tblPictures.Add(path, img);
				return img;
			}
		}
	}
}
