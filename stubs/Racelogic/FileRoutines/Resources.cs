// Stand-in for the outside library's Racelogic.FileRoutines.Resources (not served by any registry).
// File dialog filters for the CAN database files.
namespace Racelogic.FileRoutines
{
    public static class Resources
    {
        public static string DbcFilter => "CAN database (*.dbc)|*.dbc";

        public static string RefFilter => "Encrypted CAN database (*.ref)|*.ref";
    }
}
