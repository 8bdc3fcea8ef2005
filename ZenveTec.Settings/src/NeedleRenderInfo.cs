/*
 * Carries a needle's maximum width and height and an offsets string, empty by default.
 */
namespace ZenveTec.Settings
{
	public class NeedleRenderInfo
	{
		public int MaxWidth { get; set; }

		public int MaxHeight { get; set; }

		public string OffsetsString { get; set; } = string.Empty;
	}
}
