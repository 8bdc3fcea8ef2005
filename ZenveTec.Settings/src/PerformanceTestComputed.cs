using Racelogic.DataSource;

namespace ZenveTec.Settings
{
	public static class PerformanceTestComputed
	{
		/// <summary>
		/// Gets the test type as a string value which is stored in the scene as XML.
		/// </summary>
		public static string GetTestTypeAsString(bool useMidSpeed, PerformanceTestEndType endType, double startSpeed, double endValue)
		{
			// Mid-speed takes priority over the end type and the speeds.
			if (useMidSpeed)
			{
				return "accel_decel";
			}
			if (endType == PerformanceTestEndType.Distance)
			{
				return "accel_dist";
			}

			// Compare the configured end/target speed to the initial speed to decide whether we're accelerating or decelerating
			if (startSpeed >= endValue)
			{
				return "decel_speed";
			}
			else
			{
				return "accel_speed";
			}
		}

		/// <summary>
		/// Gets the full end of test value to use in the scene XML file.
		/// </summary>
		public static double GetEndOfTestValue(string testTypeAsString, double endValue, DistanceUnit distanceUnits, SpeedUnit speedUnits)
		{
			// Relies on the "_dist" suffix produced by GetTestTypeAsString. Every other type
			// string is treated as a speed.
			if (testTypeAsString.EndsWith("_dist"))
			{
				return DistanceConstants.ConvertToDefaultDistanceUnit(endValue, distanceUnits);
			}
			else
			{
				return SpeedConstants.ConvertToDefaultSpeedUnit(endValue, speedUnits);
			}
		}

		/// <summary>
		/// Gets the full start speed to use in the scene XML file.
		/// </summary>
		public static double GetStartSpeedKmh(double startSpeed, SpeedUnit speedUnits)
		{
			return SpeedConstants.ConvertToDefaultSpeedUnit(startSpeed, speedUnits);
		}

		/// <summary>
		/// Gets the full mid-speed to use in the scene XML file, or NaN if the mid-speed parts of the test are not in use.
		/// </summary>
		public static double GetMidSpeedKmh(bool useMidSpeed, double midSpeed, SpeedUnit speedUnits)
		{
			// NaN marks an unused mid-speed, so callers must test with double.IsNaN rather than
			// ==.
			if (!useMidSpeed)
			{
				return double.NaN;
			}

			return SpeedConstants.ConvertToDefaultSpeedUnit(midSpeed, speedUnits);
		}
	}
}
