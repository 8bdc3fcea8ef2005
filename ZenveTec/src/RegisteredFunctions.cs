using Racelogic.Permissions;

namespace ZenveTec
{
    public static class RegisteredFunctions
    {
        /// <summary>
        /// Starts empty, so IsRegistered returns false for every function until a device sets the
        /// list.
        /// </summary>
        private static int[] _supportedFunctions = new int[] { };
        public static int[] SupportedFunctions => _supportedFunctions;

        /// <summary>
        /// Set the supported functions for the connected device
        /// </summary>
        /// <param name="supportedFunctions">Supported function array, use an empty
        /// array if no-device is connected and all functionality will be disabled.</param>
        public static void SetSupportedFunctions(int[] supportedFunctions)
        {
            // A null array is treated as empty, so no function is registered.
            _supportedFunctions = supportedFunctions ?? new int[] { };
        }

        public static bool IsRegistered(RegisteredFunction function)
        {
            // Linear search on the function's integer value; duplicate entries do no harm.
            return System.Array.Exists(_supportedFunctions, (regFunc) => regFunc == (int)function);
        }
    }
}
