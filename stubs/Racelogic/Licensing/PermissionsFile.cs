// Stand-in for the outside library's Racelogic.Licensing.PermissionsFile (not served by any registry).
// The customer permissions file cannot be read here, so no function is granted.
namespace Racelogic.Licensing
{
    public static class PermissionsFile
    {
        /// <summary>
        /// Gives the functions that the customer file grants. No customer file can be found by this stand-in,
        /// so the list is always empty and every permission check stays closed.
        /// </summary>
        public static void LoadCustomerFile(out int[] functions)
        {
            functions = new int[0];
        }
    }
}
