// Stand-in for the outside library's Racelogic.DataSource.UnitsGlobal (not served by any registry).
namespace Racelogic.DataSource
{
    public static class UnitsGlobal
    {
        /// <summary>
        /// Takes up a change of user interface language for the unit names. This stand-in keeps no unit text:
        /// each name is read from the resources in the current UI culture when it is asked for (LocalisedString),
        /// so there is nothing to refresh.
        /// </summary>
        public static void RefreshCulture()
        {
        }
    }
}
