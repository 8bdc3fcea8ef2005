namespace ZenveTec
{
	/// <summary>
	/// Application class. 
	/// </summary>
	internal static partial class VVBHD
	{
	}
}
