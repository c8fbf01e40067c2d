/*
 * Builds a CIO from the arguments and prints each supported command name with the request that
 * CmdParser leaves in p.cmd. It then sends GET_MODULE_NAME, prints the result and, when a slot is
 * given, calls the pac libraries on it. A model with one or two AI channels then gets its input
 * type read over ASCII and a LinearCtrl shown in a form until the form closes. The same io goes to
 * every call, so its protocol and link decide how each request is built and sent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANNOTRA;
using pac8017HWNet;
using pac_i8028U_Private;

namespace Example
{
    /// <summary>
    /// The host's part: Example.exe modelID address protocol host:port|serialPort [slot]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs the single-threaded apartment that STAThread gives this thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            CIO io = new CIO();
            io.module.ID = args[0];
            io.netAddress = Convert.ToInt32(args[1]);
            io.useProtocol = Convert.ToInt32(args[2]);
            // A colon after at least one character selects TCP, as in "host:4001"; a name without
            // one, such as COM3, selects a serial port.
            io.isRemote = args[3].IndexOf(':') > 0;
            if (io.isRemote)
            {
                io.remoteHost = args[3].Split(':')[0];
                io.remotePort = Convert.ToInt32(args[3].Split(':')[1]);
            }
            else
                io.comPort = args[3];

            List<string> names = new List<string>();
            if (!CmdParser.LoadSupportCmdName(io, names))
                Console.WriteLine(string.Format("{0} is not in Module.ini", io.module.ID));
            foreach (string name in names)
            {
                CmdDebug p = new CmdDebug(name);
                // The result is not checked, so the printed request is whatever p.cmd holds
                // afterwards, which is empty unless the call set it.
                CmdParser.GetCmdByName(io, ref p);
                Console.WriteLine(string.Format("{0,-28} {1}", name, p.cmd));
            }

            CmdDebug nameCmd = new CmdDebug("GET_MODULE_NAME");
            CmdParser.GetCmdByName(io, ref nameCmd);
            short retVal = Send(io, nameCmd);
            if (retVal == (short)ErrorCode.NoError)
                Console.WriteLine(string.Format("GET_MODULE_NAME: {0} in {1} ms", nameCmd.rec, nameCmd.responseTime));
            else
                Console.WriteLine(string.Format("GET_MODULE_NAME: error {0}", (ErrorCode)retVal));

            if (args.Length > 4)
            {
                int slot = Convert.ToInt32(args[4]);
                float value = 0;
                Console.WriteLine(string.Format("pac_i8017HW {0:X4}, {1}", pac8017HW.LibVersion(), pac8017HW.LibDate().TrimEnd('\0')));
                Console.WriteLine(string.Format("Init slot {0}: {1}", slot, pac8017HW.Init(slot)));
                short status = pac8017HW.ReadAI(slot, 0, 0, ref value);
                Console.WriteLine(string.Format("ReadAI slot {0} channel 0: {1} V, status {2}", slot, value, status));
                pac_i8028U_Help.pac_i8028U_SaveCurrentDA(slot, 1);
                pac_i8028U_Help.pac_i8028U_ProcessSafeValue(slot);
            }

            if (io.module.aiCh == 1 || io.module.aiCh == 2)
            {
                // The input type is the TT field of the configuration, "!AATTCCFF".
                CmdDebug config = new CmdDebug("GET_MODULE_CONFIGURE");
                // The checks run in order and stop at the first failure, so over Modbus TT keeps
                // its value. TT starts at index 3: "!01080600" gives "08", so TT becomes 8.
                if (io.useProtocol < 1 && CmdParser.GetCmdByName(io, ref config) && Send(io, config) == (short)ErrorCode.NoError && config.rec.Length >= 5)
                    io.TT = Convert.ToInt16(config.rec.Substring(3, 2), 16);
                byte[] types = { (byte)io.TT, (byte)io.TT };
                Form form = new Form();
                form.Text = string.Format("Linear mapping of {0} at address {1}", io.module.ID, io.netAddress);
                LinearCtrl panel = new LinearCtrl(io, io.isOffline, types);
                panel.UpdateLinearMap(types);
                form.Controls.Add(panel);
                form.ClientSize = panel.Size;
                Application.Run(form);
            }
        }

        static short Send(CIO io, CmdDebug p)
        {
            short rLen = 0;
            short rTimes = 0;
            short retVal;
            if (io.useProtocol < 1)
            {
                string rec = string.Empty;
                retVal = IOAPI.doDCONCmd(io, p, ref rLen, p.cmd, ref rec, ref rTimes);
                p.rec = rec;
            }
            else
            {
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rBuff = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rLen, rBuff, ref rTimes);
                // On a time-out rLen is 0, so rec is empty; after a CRC or exception error, rec
                // shows the frame that came back.
                p.rec = Protocol.ModbusByteToStr(rBuff, rLen);
            }
            p.responseTime = rTimes;
            return retVal;
        }
    }
}
