/*
 * Each builder lays out the Modbus bytes that follow the unit address and passes them to SetCmd,
 * which puts io.netAddress in front and writes the text to p.cmd. No CRC is added here;
 * IOAPI.doModbusCmd appends it when the text is sent as bytes.
 */
using System;

namespace LANNOTRA
{
    /// <summary>
    /// Builds Modbus requests into p.cmd: spaced hex for useProtocol 1, else the ":" form. 16-bit
    /// fields are big-endian.
    /// </summary>
    public static class ModUtil
    {
        public static void toModReadCoilsCmd(CIO io, ref CmdDebug p, short function, ushort address, short count)
        {
            SetCmd(io, ref p, new byte[] { (byte)function, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count });
        }

        public static void toModReadRegistersCmd(CIO io, ref CmdDebug p, short function, ushort address, short count)
        {
            // Register reads share the coil-read layout of function, address and count, so only
            // the function differs: function 3, address 896 and count 1, at net address 1 with
            // useProtocol 1, give "01 03 03 80 00 01".
            toModReadCoilsCmd(io, ref p, function, address, count);
        }

        public static void toModWriteSingleCoilCmd(CIO io, ref CmdDebug p, ushort address, bool on)
        {
            // Function 5 takes FF 00 for on and 00 00 for off.
            SetCmd(io, ref p, new byte[] { 5, (byte)(address >> 8), (byte)address, (byte)(on ? 0xff : 0), 0 });
        }

        public static void toModWriteCoilsCmd(CIO io, ref CmdDebug p, ushort address, short count, short byteCount, byte[] data)
        {
            byte[] body = new byte[6 + byteCount];
            body[0] = 15;
            body[1] = (byte)(address >> 8);
            body[2] = (byte)address;
            body[3] = (byte)(count >> 8);
            body[4] = (byte)count;
            body[5] = (byte)byteCount;
            // data must hold at least byteCount bytes, or Array.Copy throws; byteCount is not
            // derived from count here.
            Array.Copy(data, 0, body, 6, byteCount);
            SetCmd(io, ref p, body);
        }

        public static void toModWriteInt(CIO io, ref CmdDebug p, ushort address, short value)
        {
            SetCmd(io, ref p, new byte[] { 6, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value });
        }

        public static void toModWriteInts(CIO io, ref CmdDebug p, ushort address, short count, short[] data)
        {
            byte[] body = new byte[6 + count * 2];
            body[0] = 16;
            body[1] = (byte)(address >> 8);
            body[2] = (byte)address;
            body[3] = (byte)(count >> 8);
            body[4] = (byte)count;
            // The byte-count field is one byte, so count must stay at or below 127 for count * 2
            // to fit in it.
            body[5] = (byte)(count * 2);
            for (int i = 0; i < count; i++)
            {
                body[6 + i * 2] = (byte)(data[i] >> 8);
                body[7 + i * 2] = (byte)data[i];
            }
            SetCmd(io, ref p, body);
        }

        /// <summary>
        /// Writes a 32-bit value to two registers, high word first.
        /// </summary>
        public static void toModWriteLong(CIO io, ref CmdDebug p, ushort address, uint value)
        {
            // For example, 0x00012345 writes 0x0001 and then 0x2345.
            toModWriteInts(io, ref p, address, 2, new short[] { (short)(value >> 16), (short)value });
        }

        static void SetCmd(CIO io, ref CmdDebug p, byte[] body)
        {
            byte[] frame = new byte[body.Length + 1];
            // Only the low 8 bits of the address are kept.
            frame[0] = (byte)io.netAddress;
            body.CopyTo(frame, 1);
            if (io.useProtocol == 1) // DLL
                p.cmd = Protocol.ModbusByteToStr(frame, (short)frame.Length);
            else // OPS
                p.cmd = ":" + BitConverter.ToString(frame).Replace("-", "");
        }
    }
}
