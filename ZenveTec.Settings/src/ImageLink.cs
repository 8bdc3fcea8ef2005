/*
 * Holds an image path and size fixed at construction, plus a settable maximum size.
 */
using System.Windows;

namespace ZenveTec.Settings
{
	public class ImageLink
	{
		public string Path { get; private set; }

		public Size Size { get; private set; }

		public Size MaximumSize { get; set; }

		public ImageLink(string path, Size size)
		{
			Path = path;
			Size = size;
		}
	}
}
