// Stand-in for the outside library's Racelogic.Utilities object extensions (not served by any registry).
namespace Racelogic.Utilities
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the value is a T (a null value is of no type).
        /// </summary>
        public static bool IsOfType<T>(this object value) => value is T;
    }
}
