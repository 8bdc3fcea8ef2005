/*
 * Performance test settings that load the standard predefined tests on construction.
 */
namespace ZenveTec.Settings
{
    public class PerformanceTestSettings : PerformanceTestSettingsBase
    {
        public PerformanceTestSettings()
        {
            Reset();
        }
    }
}
