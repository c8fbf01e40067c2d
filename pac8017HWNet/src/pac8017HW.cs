/*
 * Exposes the native pac_i8017HW library to .NET as public static methods. Each method passes its
 * arguments straight to one P/Invoke declaration in the nested LANNOTRA class and returns that
 * call's short status unchanged. Results come back through ref parameters, which the marshaller
 * hands to the native side as pointers to the caller's variables. LibDate is the one method that
 * does more: it supplies a byte buffer and turns the bytes the library writes into a string. Slot,
 * channel, gain and selection values are not checked here; the library receives them as given.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace pac8017HWNet
{
    public class pac8017HW
    {
        static int[] slotCurrentChIndex = new int[8];
        static int[] slotCurrentGain = new int[8];

        /// <summary>
        /// Holds only extern declarations. Every entry point binds to the same DLL named by lib,
        /// which the runtime loads the first time any of them is called.
        /// </summary>
        private class LANNOTRA
        {
            const string lib = "pac_i8017HW.dll";

            [DllImport(lib, EntryPoint = "pac_i8017HW_GetLibVersion")]
            public static extern short pac_i8017HW_GetLibVersion();

            [DllImport(lib, EntryPoint = "pac_i8017HW_GetLibDate")]
            public static extern void pac_i8017HW_GetLibDate(byte[] libDate);

            [DllImport(lib, EntryPoint = "pac_i8017HW_GetFirmwareVersion")]
            public static extern short pac_i8017HW_GetFirmwareVersion(int slot, ref short firmware);

            [DllImport(lib, EntryPoint = "pac_i8017HW_Select_SingleEnd")]
            public static extern short pac_i8017HW_Select_SingleEnd(int slot, short selection);

            [DllImport(lib, EntryPoint = "pac_i8017HW_GetSingleEndJumper")]
            public static extern short pac_i8017HW_GetSingleEndJumper(int slot, ref short Jumper);

            [DllImport(lib, EntryPoint = "pac_i8017HW_ReadGainOffset_Info")]
            public static extern short pac_i8017HW_ReadGainOffset_Info(int slot, int gain, ref ushort gainValue, ref short offsetValue);

            [DllImport(lib, EntryPoint = "pac_i8017HW_Init")]
            public static extern short pac_i8017HW_Init(int slot);

            [DllImport(lib, EntryPoint = "pac_i8017HW_SetLED")]
            public static extern short pac_i8017HW_SetLED(int slot, uint led);

            [DllImport(lib, EntryPoint = "pac_i8017HW_ReadAI")]
            public static extern short pac_i8017HW_ReadAI(int slot, int ch, int gain, ref float fValue);

            [DllImport(lib, EntryPoint = "pac_i8017HW_ReadAIHex")]
            public static extern short pac_i8017HW_ReadAIHex(int slot, int ch, int gain, ref short iValue);

            [DllImport(lib, EntryPoint = "pac_i8017HW_ReadAI_AVG")]
            public static extern short pac_i8017HW_ReadAI_AVG(int slot, int ch, int gain, ushort averageCnt, ref float fValue);

            [DllImport(lib, EntryPoint = "pac_i8017HW_ReadAIHex_AVG")]
            public static extern short pac_i8017HW_ReadAIHex_AVG(int slot, int ch, int gain, ushort averageCnt, ref short iValue);

        }

        public static short LibVersion()
        {
            return (LANNOTRA.pac_i8017HW_GetLibVersion());
        }

        public static short FirmwareVersion(int slot, ref short firmware)
        {
            return (LANNOTRA.pac_i8017HW_GetFirmwareVersion(slot, ref firmware));
        }

        public static string LibDate()
        {
            // The native call is given no length, so these 32 bytes are the whole area it writes
            // into. All 32 bytes, including unused trailing zeros, are converted into the returned
            // string.
            byte[] uString = new byte[32];
            LANNOTRA.pac_i8017HW_GetLibDate(uString);
            return AscArr2Str(uString);
        }

        public static short Init(int slot)
        {
            return (LANNOTRA.pac_i8017HW_Init(slot));
        }

        public static short ReadAI(int slot, int ch, int gain, ref float fValue)
        {
            return (LANNOTRA.pac_i8017HW_ReadAI(slot, ch, gain, ref fValue));
        }

        public static short ReadAIHex(int slot, int ch, int gain, ref Int16 hex16Bit)
        {
            return (LANNOTRA.pac_i8017HW_ReadAIHex(slot, ch, gain, ref hex16Bit));
        }

        /// <summary>
        /// The ushort type limits the averaging count to 0..65535 before it reaches the library.
        /// </summary>
        public static short ReadAI_AVG(int slot, int ch, int gain, ushort averageCnt, ref float fValue)
        {
            return (LANNOTRA.pac_i8017HW_ReadAI_AVG(slot, ch, gain, averageCnt, ref fValue));
        }

        public static short ReadAIHex_AVG(int slot, int ch, int gain, ushort averageCnt, ref Int16 hex16Bit)
        {
            return (LANNOTRA.pac_i8017HW_ReadAIHex_AVG(slot, ch, gain, averageCnt, ref hex16Bit));
        }

        public static short SingleEndJumper(int slot, ref short selJumper)
        {
            return (LANNOTRA.pac_i8017HW_GetSingleEndJumper(slot, ref selJumper));
        }

        public static short Select_SingleEnd_Differential(int slot, short selection)
        {
            return (LANNOTRA.pac_i8017HW_Select_SingleEnd(slot, selection));
        }

        /// <summary>
        /// The library writes both outputs for the requested gain. The returned short is its
        /// status.
        /// </summary>
        public static short GainOffset_Info(int slot, int gain, ref ushort gainValue, ref Int16 offsetValue)
        {
            return (LANNOTRA.pac_i8017HW_ReadGainOffset_Info(slot, gain, ref gainValue, ref offsetValue));
        }

        public static short SetLED(int slot, uint led)
        {
            return (LANNOTRA.pac_i8017HW_SetLED(slot, led));
        }

        // Convert the ASCII Arry to String
        private static string AscArr2Str(byte[] b)
        {
            // Each byte becomes one char, so {0x32,0x30,0x00} yields "20" followed by a U+0000
            // char. Bytes above 0x7F come out as '?' under the default ASCII decoder fallback.
            return Encoding.Unicode.GetString(Encoding.Convert(Encoding.ASCII, Encoding.Unicode, b));
        }

        public static string Arr2Str(byte[] buffer)
        {
            // Reads the bytes as UTF-16 little-endian with two bytes per char, unlike AscArr2Str.
            // For example, {0x41,0x00,0x42,0x00} gives "AB", and an odd final byte becomes U+FFFD.
            return new UnicodeEncoding().GetString(buffer, 0, buffer.Length);
        }

    }
}
