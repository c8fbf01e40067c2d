using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;

namespace LANNOTRA
{
    /// <summary>
    /// Sends a request to the module that a CIO names, over TCP to a serial-to-TCP server when
    /// io.isRemote, else over io.comPort, and reads its reply. A silent or absent module gives an
    /// ErrorCode, never an exception.
    /// </summary>
    public static class IOAPI
    {
        /// <summary>
        /// An RTU reply ends when no byte comes for this many milliseconds.
        /// </summary>
        const int frameGap = 50;

        /// <summary>
        /// Sends an ASCII request and its carriage return; rec is the reply up to its carriage
        /// return.
        /// </summary>
        public static short doDCONCmd(CIO io, CmdDebug p, ref short rLen, string cmd, ref string rec, ref short rTimes)
        {
            byte[] rBuff = new byte[1024];
            short retVal = Transfer(io, Encoding.ASCII.GetBytes(cmd + "\r"), rBuff, ref rLen, ref rTimes, true);
            if (retVal == (short)ErrorCode.NoError)
                rec = Encoding.ASCII.GetString(rBuff, 0, rLen);
            return retVal;
        }

        /// <summary>
        /// Sends the first len bytes of cmd with their CRC, and reads the whole reply frame, CRC
        /// included, into rBuff.
        /// </summary>
        public static short doModbusCmd(CIO io, CmdDebug p, short len, byte[] cmd, ref short rLen, byte[] rBuff, ref short rTimes)
        {
            byte[] frame = new byte[len + 2];
            Array.Copy(cmd, frame, len);
            ushort crc = CRC16(frame, len);
            frame[len] = (byte)crc;
            frame[len + 1] = (byte)(crc >> 8);
            short retVal = Transfer(io, frame, rBuff, ref rLen, ref rTimes, false);
            if (retVal != (short)ErrorCode.NoError)
                return retVal;
            if (rLen < 4 || CRC16(rBuff, rLen) != 0)
                return (short)ErrorCode.CRCError;
            if ((rBuff[1] & 0x80) != 0) // exception reply
                return (short)ErrorCode.IsRejected;
            return (short)ErrorCode.NoError;
        }

        /// <summary>
        /// The Modbus CRC-16 of the first len bytes. Over a frame with its CRC it gives 0.
        /// </summary>
        public static ushort CRC16(byte[] buff, int len)
        {
            ushort crc = 0xffff;
            for (int i = 0; i < len; i++)
            {
                crc ^= buff[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xa001 : crc >> 1);
            }
            return crc;
        }

        static short Transfer(CIO io, byte[] request, byte[] rBuff, ref short rLen, ref short rTimes, bool ascii)
        {
            Stopwatch watch = Stopwatch.StartNew();
            IDisposable link = null;
            rLen = 0;
            try
            {
                Stream stream;
                if (io.isRemote)
                {
                    TcpClient client = new TcpClient();
                    link = client;
                    if (!client.ConnectAsync(io.remoteHost, io.remotePort).Wait(io.timeOut))
                        throw new TimeoutException();
                    stream = client.GetStream();
                }
                else
                {
                    SerialPort port = new SerialPort(io.comPort, io.baudRate);
                    link = port;
                    port.Open();
                    stream = port.BaseStream;
                }
                stream.Write(request, 0, request.Length);
                stream.ReadTimeout = io.timeOut;
                while (rLen < rBuff.Length && stream.Read(rBuff, rLen, 1) == 1)
                {
                    rTimes = (short)Math.Min(watch.ElapsedMilliseconds, short.MaxValue);
                    if (ascii && rBuff[rLen] == '\r')
                        return (short)ErrorCode.NoError;
                    rLen++;
                    if (!ascii)
                        stream.ReadTimeout = frameGap;
                }
            }
            catch (Exception)
            {
                // A time-out, or a link that could not be opened.
            }
            finally
            {
                if (link != null)
                    link.Dispose();
            }
            if (!ascii && rLen > 0)
                return (short)ErrorCode.NoError;
            rTimes = (short)Math.Min(watch.ElapsedMilliseconds, short.MaxValue);
            return (short)ErrorCode.TimeOut;
        }
    }
}
