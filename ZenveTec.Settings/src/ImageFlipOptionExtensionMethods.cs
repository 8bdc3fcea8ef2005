/*
 * Maps each ImageFlipOption enum member to a horizontal and vertical VideoImageFlip pair, read by
 * reflection from the ImageFlipOptionAttribute placed on that member.
 */
using System;
using System.Reflection;

namespace ZenveTec.Settings
{
	public static class ImageFlipOptionExtensionMethods
	{
		public static (VideoImageFlip HorizontalFlip, VideoImageFlip VerticalFlip) GetImageFlip(this ImageFlipOption imageFlipOption)
		{
			var attributes = typeof(ImageFlipOption).GetField(imageFlipOption.ToString())!.GetCustomAttribute(typeof(ImageFlipOptionAttribute)) as ImageFlipOptionAttribute;
			return (attributes!.HorizontalFlip, attributes!.VerticalFlip);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class ImageFlipOptionAttribute : Attribute
	{
		public readonly VideoImageFlip VerticalFlip;
		public readonly VideoImageFlip HorizontalFlip;

		/// <summary>
		/// The constructor takes the vertical flip first, while GetImageFlip returns the horizontal
		/// flip first.
		/// </summary>
		public ImageFlipOptionAttribute(VideoImageFlip verticalFlip, VideoImageFlip horizontalFlip)
		{
			VerticalFlip = verticalFlip;
			HorizontalFlip = horizontalFlip;
		}
	}
}
