using System;
using System.Text.RegularExpressions;

namespace LANNOTRA
{
    /// <summary>
    /// The linear mapping of an AI module. ASCII: "@AAA" reads the status ("!AAV", V 1 on, 0 off)
    /// and "@AAAV" sets it; "@AALn" reads channel n's source low, source high, target low and
    /// target high, each in Float2Str's form, and "@AALn" with the four values sets them. Modbus:
    /// the status in one holding register, and the four values of a channel, as counts, in four.
    /// Offline nothing is sent: each set request is kept in the OffLineIO table, and a read gives
    /// back what it holds.
    /// </summary>
    public static class AIProtocol
    {
        const ushort linearModeReg = 896;
        const ushort linearMapReg = 912;

        public static short GetLinearModeStatus(CIO io, ref CmdDebug p, ref short mode)
        {
            short retVal;
            short[] values = new short[1];
            string data = string.Empty;
            if (io.useProtocol < 1)
            {
                p.cmd = string.Format("@{0:X2}A", io.netAddress);
                retVal = SendDCON(io, p, "SET_LINEAR_MODE", false, ref data);
                if (retVal == (short)ErrorCode.NoError)
                    values[0] = (short)Utility.Str2Float(data);
            }
            else
            {
                ModUtil.toModReadRegistersCmd(io, ref p, 3, linearModeReg, 1);
                retVal = SendModbus(io, p, "SET_LINEAR_MODE", false, values);
            }
            if (retVal == (short)ErrorCode.NoError)
                mode = values[0];
            return retVal;
        }

        public static short SetLinearModeStatus(CIO io, ref CmdDebug p, short mode)
        {
            string data = string.Empty;
            if (io.useProtocol < 1)
            {
                p.cmd = string.Format("@{0:X2}A{1}", io.netAddress, mode);
                return SendDCON(io, p, "SET_LINEAR_MODE", true, ref data);
            }
            ModUtil.toModWriteInt(io, ref p, linearModeReg, mode);
            return SendModbus(io, p, "SET_LINEAR_MODE", true, null);
        }

        public static short GetLinearMapConfig(CIO io, ref CmdDebug p, short ch, ref float sLow, ref float sHigh, ref float tLow, ref float tHigh)
        {
            short retVal;
            float[] values = new float[4];
            string name = "SET_LINEAR_MAP_CH" + ch.ToString();
            if (io.useProtocol < 1)
            {
                string data = string.Empty;
                p.cmd = string.Format("@{0:X2}L{1:X1}", io.netAddress, ch);
                retVal = SendDCON(io, p, name, false, ref data);
                MatchCollection numbers = Regex.Matches(data, @"[+-][0-9.]+");
                if (retVal == (short)ErrorCode.NoError && numbers.Count != 4)
                    retVal = (short)ErrorCode.IsRejected;
                for (int i = 0; i < numbers.Count && i < 4; i++)
                    values[i] = Utility.Str2Float(numbers[i].Value);
            }
            else
            {
                short[] counts = new short[4];
                ModUtil.toModReadRegistersCmd(io, ref p, 3, (ushort)(linearMapReg + ch * 4), 4);
                retVal = SendModbus(io, p, name, false, counts);
                Array.Copy(counts, values, 4);
            }
            if (retVal == (short)ErrorCode.NoError)
            {
                sLow = values[0];
                sHigh = values[1];
                tLow = values[2];
                tHigh = values[3];
            }
            return retVal;
        }

        public static short SetLinearMapConfig(CIO io, ref CmdDebug p, short chType, short ch, float sLow, float sHigh, float tLow, float tHigh)
        {
            string name = "SET_LINEAR_MAP_CH" + ch.ToString();
            if (io.useProtocol < 1)
            {
                string data = string.Empty;
                p.cmd = string.Format("@{0:X2}L{1:X1}{2}{3}{4}{5}", io.netAddress, ch, Utility.Float2Str(sLow, 3, 3),
                    Utility.Float2Str(sHigh, 3, 3), Utility.Float2Str(tLow, 3, 3), Utility.Float2Str(tHigh, 3, 3));
                return SendDCON(io, p, name, true, ref data);
            }
            short[] counts = { (short)Math.Round(sLow), (short)Math.Round(sHigh), (short)Math.Round(tLow), (short)Math.Round(tHigh) };
            ModUtil.toModWriteInts(io, ref p, (ushort)(linearMapReg + ch * 4), 4, counts);
            return SendModbus(io, p, name, true, null);
        }

        /// <summary>
        /// Offline: stores the set request p.cmd under name, or gives the request stored there.
        /// </summary>
        static string KeepOffline(CIO io, CmdDebug p, string name, bool write)
        {
            int offset = -1;
            if (write)
                return OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offset, name, p.cmd);
            return OffLineIO.SearchOfflineCmd(io, name);
        }

        /// <summary>
        /// Sends p.cmd and gives the reply's text after "!AA". Offline, a set request is stored
        /// under name, and a read gives the text that follows the read request in the stored one.
        /// </summary>
        static short SendDCON(CIO io, CmdDebug p, string name, bool write, ref string data)
        {
            short rLen = 0;
            short rTimes = 0;
            string rec = string.Empty;
            if (io.isOffline)
            {
                string stored = KeepOffline(io, p, name, write);
                if (write)
                    return (short)ErrorCode.NoError;
                if (!stored.StartsWith(p.cmd))
                    return (short)ErrorCode.NoSupportThisCommand;
                data = stored.Substring(p.cmd.Length);
                return (short)ErrorCode.NoError;
            }
            short retVal = IOAPI.doDCONCmd(io, p, ref rLen, p.cmd, ref rec, ref rTimes);
            p.responseTime = rTimes;
            p.rec = rec;
            if (retVal != (short)ErrorCode.NoError)
                return retVal;
            if (rec.Length < 3 || rec[0] != '!')
                return (short)ErrorCode.IsRejected;
            data = rec.Substring(3);
            return (short)ErrorCode.NoError;
        }

        /// <summary>
        /// Sends p.cmd and, for a read, gives the registers of the reply. Offline, a set request is
        /// stored under name, and a read gives the registers that the stored request writes.
        /// </summary>
        static short SendModbus(CIO io, CmdDebug p, string name, bool write, short[] values)
        {
            byte[] rBuff = new byte[1024];
            int first = 3;
            if (io.isOffline)
            {
                string stored = KeepOffline(io, p, name, write);
                if (write)
                    return (short)ErrorCode.NoError;
                if (stored == string.Empty)
                    return (short)ErrorCode.NoSupportThisCommand;
                rBuff = Protocol.ModbusStrToByte(stored);
                first = (rBuff[1] == 6) ? 4 : 7;
            }
            else
            {
                short rLen = 0;
                short rTimes = 0;
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                short retVal = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rLen, rBuff, ref rTimes);
                p.responseTime = rTimes;
                p.rec = Protocol.ModbusByteToStr(rBuff, rLen);
                if (retVal != (short)ErrorCode.NoError || write)
                    return retVal;
            }
            for (int i = 0; i < values.Length; i++)
                values[i] = (short)((rBuff[first + i * 2] << 8) | rBuff[first + i * 2 + 1]);
            return (short)ErrorCode.NoError;
        }
    }
}
