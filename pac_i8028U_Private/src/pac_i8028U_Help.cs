/*
 * Exposes two functions of the native pac_i8028U.dll as static methods, each taking a slot number.
 */
using System.Runtime.InteropServices;

namespace pac_i8028U_Private
{
    public class pac_i8028U_Help
    {
        /// <summary>
        /// Both imports load this library lazily, on their first call.
        /// </summary>
        private const string lib = "pac_i8028U.dll";

        [DllImport(lib, CharSet = CharSet.Ansi)]
        public static extern void pac_i8028U_SaveCurrentDA(int slot, int flag);

        [DllImport(lib, CharSet = CharSet.Ansi)]
        public static extern void pac_i8028U_ProcessSafeValue(int slot);
    }
}
