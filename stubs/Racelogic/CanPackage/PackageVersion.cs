// Stand-in for the outside library's Racelogic.CanPackage.PackageVersion (not served by any registry).
// The layout version of a CAN database package. The code only carries a value of it (in an exception
// about a version it does not handle) and names none, so no value is declared here.
namespace Racelogic.CanPackage
{
    public enum PackageVersion
    {
    }
}
