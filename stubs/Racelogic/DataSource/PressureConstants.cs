// Stand-in for the outside library's Racelogic.DataSource.PressureConstants (not served by any registry).
namespace Racelogic.DataSource
{
    public static class PressureConstants
    {
        /// <summary>Bar in one psi (1 psi = 6894.757 Pa, 1 bar = 100000 Pa).</summary>
        public const double DefaultPsiToBar = 0.0689475729;

        /// <summary>Kilopascals in one psi.</summary>
        public const double DefaultPsiToKiloPascal = 6.89475729;

        public const double PsiToBar = DefaultPsiToBar;

        public const double PsiToKiloPascal = DefaultPsiToKiloPascal;
    }
}
