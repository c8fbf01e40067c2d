using System;
using System.Text;

namespace LANNOTRA
{
    public static class Protocol
    {
        /// <summary>
        /// Turns a Modbus request text, spaced ("01 05 01 07 FF 00") or ":" form (":01050107FF00"),
        /// into its bytes.
        /// </summary>
        public static byte[] ModbusStrToByte(string cmd)
        {
            string hex = cmd.Replace(":", "").Replace(" ", "");
            byte[] buff = new byte[hex.Length / 2];
            for (int i = 0; i < buff.Length; i++)
                buff[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return buff;
        }

        /// <summary>
        /// The first len bytes as spaced hex, as the useProtocol 1 requests are written.
        /// </summary>
        public static string ModbusByteToStr(byte[] buff, short len)
        {
            StringBuilder outStr = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                if (i > 0)
                    outStr.Append(' ');
                outStr.Append(String.Format("{0:X2}", buff[i]));
            }
            return outStr.ToString();
        }

        /// <summary>
        /// Puts the low bits of value into bitArr, one bit a byte, bit 0 first.
        /// </summary>
        public static void toBinary(uint value, short bits, byte[] bitArr)
        {
            for (int i = 0; i < bits; i++)
                bitArr[i] = (byte)((value >> i) & 1);
        }
    }
}
