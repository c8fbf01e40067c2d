/*
 * Drives IOAPI, and the CmdParser calls that send requests, over TCP to a ModuleStandIn on
 * loopback that answers at one module address in ASCII or Modbus form. Remote turns a model and
 * protocol into a CIO aimed at that listener, and CmdParser builds the request. doDCONCmd or
 * doModbusCmd then sends it and reports an ErrorCode, the reply, its length and rTimes. Further
 * tests cover timeouts, the Modbus CRC, DO and alarm-mask reads, and how the simple AI status
 * reads and stores the alarm mode kept per slot in OffLineIO.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LANNOTRA;
using StandIn;
using Xunit;

namespace Tests
{
    public class IOAPITests
    {
        /// <summary>
        /// A CIO for the model, reached over TCP at the stand-in module.
        /// </summary>
        public static CIO Remote(ModuleStandIn module, int protocol)
        {
            CIO io = CmdParserTests.Module(module.modelID, protocol);
            io.netAddress = module.address;
            io.isRemote = true;
            io.remoteHost = "127.0.0.1";
            io.remotePort = module.port;
            return io;
        }

        [Fact]
        public void SendsABuiltRequestAndReadsTheReply()
        {
            // ModuleStandIn takes the model ID, the address it answers and whether it speaks
            // Modbus as its second to fourth arguments.
            ModuleStandIn ascii = new ModuleStandIn(0, "7060", 1, false);
            CIO io = Remote(ascii, 0);
            CmdDebug p = new CmdDebug("GET_MODULE_NAME");
            short rLen = 0, rTimes = -1;
            string rec = string.Empty;
            CmdParser.GetCmdByName(io, ref p);
            Assert.Equal((short)ErrorCode.NoError, IOAPI.doDCONCmd(io, p, ref rLen, p.cmd, ref rec, ref rTimes));
            // rLen is the length of the reply string, 7 for "!017060", and rTimes is the time
            // taken, in the same unit as timeOut.
            Assert.Equal("!017060", rec);
            Assert.Equal(7, rLen);
            Assert.InRange(rTimes, 0, 1000);

            ModuleStandIn modbus = new ModuleStandIn(0, "7060", 1, true);
            // Coils 0 to 3 hold 0x9, which comes back as data byte 09 after slave 01, function 01
            // and byte count 01.
            modbus.SetBits(modbus.coils, 0, 4, 0x9);
            io = Remote(modbus, 1);
            p = new CmdDebug("READ_DO");
            CmdParser.GetCmdByName(io, ref p);
            // The hex string is turned into bytes without a CRC. The rLen of 6 covers the four
            // bytes shown plus the two-byte CRC.
            byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
            byte[] rBuff = new byte[256];
            Assert.Equal((short)ErrorCode.NoError, IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rLen, rBuff, ref rTimes));
            Assert.Equal("01 01 01 09", Protocol.ModbusByteToStr(rBuff, 4));
            Assert.Equal(6, rLen);

            // A function that the module lacks gets an exception reply.
            p = new CmdDebug("GET_MODULE_FIRMWARE");
            CmdParser.GetCmdByName(io, ref p);
            cmd = Protocol.ModbusStrToByte(p.cmd);
            Assert.Equal((short)ErrorCode.IsRejected, IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rLen, rBuff, ref rTimes));
            ascii.Stop();
            modbus.Stop();
        }

        [Fact]
        public void ASilentOrAbsentModuleTimesOut()
        {
            ModuleStandIn module = new ModuleStandIn(0, "7060", 2, false);
            CIO io = Remote(module, 0);
            short rLen = 0, rTimes = 0;
            string rec = string.Empty;
            byte[] rBuff = new byte[256];
            io.timeOut = 200;
            // The module answers address 2 only.
            Assert.Equal((short)ErrorCode.TimeOut, IOAPI.doDCONCmd(io, null, ref rLen, "$01M", ref rec, ref rTimes));
            Assert.InRange(rTimes, 150, 1000);
            module.Stop();

            // Starting and stopping a listener on port 0 yields a free port with nothing
            // listening. Both calls report the refused connection as TimeOut, and p may be null.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            io.remotePort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal((short)ErrorCode.TimeOut, IOAPI.doDCONCmd(io, null, ref rLen, "$01M", ref rec, ref rTimes));
            Assert.Equal((short)ErrorCode.TimeOut, IOAPI.doModbusCmd(io, null, 2, new byte[] { 1, 0x46 }, ref rLen, rBuff, ref rTimes));
        }

        [Fact]
        public void RequestsCarryTheirCRCAndAReplyWithAWrongOneIsNotTaken()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            byte[] request = new byte[8];
            listener.Start();
            // The thread accepts one connection and captures the eight request bytes. It answers
            // with a six-byte reply whose last two bytes are not a valid CRC, then holds the
            // socket open for 200 before closing so the reply can be read.
            Thread module = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.GetStream().Read(request, 0, 8);
                    client.GetStream().Write(new byte[] { 1, 1, 1, 9, 0x51, 0x8f }, 0, 6);
                    Thread.Sleep(200);
                }
            });
            module.Start();
            CIO io = new CIO();
            io.isRemote = true;
            io.remoteHost = "127.0.0.1";
            io.remotePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            short rLen = 0, rTimes = 0;
            byte[] cmd = { 1, 1, 0, 0, 0, 4 };
            Assert.Equal((short)ErrorCode.CRCError, IOAPI.doModbusCmd(io, null, 6, cmd, ref rLen, new byte[256], ref rTimes));
            module.Join();
            listener.Stop();
            // This is checked after Join: the six bytes given were sent with a two-byte CRC
            // appended.
            Assert.Equal(new byte[] { 1, 1, 0, 0, 0, 4, 0x3d, 0xc9 }, request);
        }

        [Fact]
        public void ReadsTheDOStatus()
        {
            foreach (bool modbus in new[] { false, true })
            {
                ModuleStandIn module = new ModuleStandIn(0, "7065", 1, modbus);
                // Coils 0 to 4 hold 0x5 and the discrete inputs hold 0xf. dOVal 5 and the bits 1,
                // 0, 1 show that the DO status comes from the coils alone, under both protocols.
                module.SetBits(module.coils, 0, 5, 0x5);
                module.SetBits(module.discretes, 0, 4, 0xf);
                CIO io = Remote(module, modbus ? 1 : 0);
                CmdDebug p = new CmdDebug("DO");
                short dOVal = 0;
                // bitArr gets one byte per DO bit, lowest bit first.
                byte[] bitArr = new byte[8];
                Assert.Equal((short)ErrorCode.NoError, CmdParser.GetMulti_AI_DOStatus(io, ref p, ref dOVal, bitArr));
                Assert.Equal(5, dOVal);
                Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 0, 0, 0 }, bitArr);
                module.Stop();
            }
        }

        /// <summary>
        /// ch is -1 in every call here except the 87017 case, where 3 selects register 02C3.
        /// </summary>
        static short ReadAlarm(CIO io, short ch, ref short hi, ref short lo, byte[] hiBits, byte[] loBits)
        {
            CmdDebug p = new CmdDebug("ALARM");
            return CmdParser.GetAIAlarmON_HiLo(io, ref p, ch, ref hi, ref lo, hiBits, loBits);
        }

        [Fact]
        public void ReadsTheAlarmMasks()
        {
            short hi = -1, lo = -1;
            byte[] hiBits = new byte[8], loBits = new byte[8];

            ModuleStandIn ascii = new ModuleStandIn(0, "tAD4P2C2", 1, false);
            // Under ASCII the tAD4P2C2 masks come from holding register 02C0. The high byte 02
            // gives hi 2, so hiBits[1] is set, and the low byte 01 gives lo 1, so loBits[0] is
            // set.
            ascii.holdings[0x2c0] = 0x0201;
            Assert.Equal((short)ErrorCode.NoError, ReadAlarm(Remote(ascii, 0), -1, ref hi, ref lo, hiBits, loBits));
            Assert.Equal(new short[] { 2, 1 }, new[] { hi, lo });
            Assert.Equal(new byte[] { 0, 1, 1, 0 }, new[] { hiBits[0], hiBits[1], loBits[0], loBits[1] });
            ascii.Stop();

            // tAD4P2C2: low mask in coils 0x120, high in 0x130, doCh bits each.
            ModuleStandIn modbus = new ModuleStandIn(0, "tAD4P2C2", 1, true);
            // Coil 0121 is bit 1 of the low mask, giving lo 2, and coil 0130 is bit 0 of the high
            // mask, giving hi 1.
            modbus.coils[0x121] = true;
            modbus.coils[0x130] = true;
            Assert.Equal((short)ErrorCode.NoError, ReadAlarm(Remote(modbus, 1), -1, ref hi, ref lo, hiBits, loBits));
            Assert.Equal(new short[] { 1, 2 }, new[] { hi, lo });

            // An ID with 2026: low mask in coils 0x2E0, high in 0x2C0.
            modbus.coils[0x2e0] = true;
            // The coils set for tAD4P2C2 stay set but lie outside the ranges read for this ID.
            // Coil 02E0 gives lo 1, and coil 02C1 gives hi 2.
            modbus.coils[0x2c1] = true;
            CIO io = Remote(modbus, 1);
            // The ID is changed after Remote, so the masks follow the new ID while the connection
            // stays the same.
            io.module.ID = "ZT-2026";
            Assert.Equal((short)ErrorCode.NoError, ReadAlarm(io, -1, ref hi, ref lo, hiBits, loBits));
            Assert.Equal(new short[] { 2, 1 }, new[] { hi, lo });
            modbus.Stop();

            // Other models: one holding register a channel at 0x2C0, high mask first, aiCh bits.
            modbus = new ModuleStandIn(0, "87017", 1, true);
            // For channel 3 the register is 02C3. 0x8104 splits into hi 0x81 and lo 0x04, and 0x81
            // sets bits 0 and 7 of hiBits.
            modbus.holdings[0x2c3] = 0x8104;
            Assert.Equal((short)ErrorCode.NoError, ReadAlarm(Remote(modbus, 1), 3, ref hi, ref lo, hiBits, loBits));
            Assert.Equal(new short[] { 0x81, 4 }, new[] { hi, lo });
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 1 }, hiBits);
            modbus.Stop();

            // Offline nothing is sent, and both masks are 0.
            io = CmdParserTests.Module("87017", 0);
            io.isOffline = true;
            Assert.Equal((short)ErrorCode.NoError, ReadAlarm(io, -1, ref hi, ref lo, hiBits, loBits));
            Assert.Equal(new short[] { 0, 0 }, new[] { hi, lo });

            // A module without AI answers "?01".
            ascii = new ModuleStandIn(0, "7060", 1, false);
            Assert.Equal((short)ErrorCode.IsRejected, ReadAlarm(Remote(ascii, 0), -1, ref hi, ref lo, hiBits, loBits));
            ascii.Stop();
        }

        [Fact]
        public void ReadsTheSimpleAIStatusAndKeepsTheSlotsAlarmMode()
        {
            // alarmMode 1, coil value 01 and discrete value 02 produce the reply "!0110102": the
            // mode digit followed by the two values. slotLocate 2 decides where the result is
            // stored in OffLineIO.
            ModuleStandIn module = new ModuleStandIn(0, "7013", 1, false);
            module.alarmMode = 1;
            module.SetBits(module.coils, 0, 8, 0x01);
            module.SetBits(module.discretes, 0, 8, 0x02);
            CIO io = Remote(module, 0);
            io.slotLocate = 2;
            CmdDebug p = new CmdDebug("READ_SIMPLE_AI_DI_STATUS");
            int offset = -1;
            Assert.Equal((short)ErrorCode.NoError, CmdParser.GetSimpleAI_AlarmStatus_DIO(io, ref p));
            Assert.Equal("!0110102", p.rec);
            // Reading the status also stores SET_ALARM_STATUS for slot 2, with mode 1 stored as
            // "40EAM21F".
            Assert.Equal("40EAM21F", OffLineIO.GetCmd(2, "SET_ALARM_STATUS", ref offset));
            module.alarmMode = 0;
            // With alarmMode now 0, this read replaces the stored entry with "40DA21F".
            CmdParser.GetSimpleAI_AlarmStatus_DIO(io, ref p);
            Assert.Equal("40DA21F", OffLineIO.GetCmd(2, "SET_ALARM_STATUS", ref offset));
            module.Stop();
        }

        [Fact]
        public void OfflineTheSimpleAIStatusComesFromTheStoredAlarmMode()
        {
            CIO io = CmdParserTests.Module("7013", 0);
            CmdDebug p = new CmdDebug("READ_SIMPLE_AI_DI_STATUS");
            io.isOffline = true;
            // Slot 4 differs from the slot the online test stores under, so nothing is stored for
            // it and the first call returns NoSupportThisCommand.
            io.slotLocate = 4;
            Assert.Equal((short)ErrorCode.NoSupportThisCommand, CmdParser.GetSimpleAI_AlarmStatus_DIO(io, ref p));
            // Each stored mode string maps to a reply with mode digit 0, 1 or 2 and zeros after
            // it, because nothing is read from a module.
            string[,] modes = { { "40DA21F", "!0100000" }, { "40EAM21F", "!0110000" }, { "40EAL21F", "!0120000" } };
            for (int i = 0; i < 3; i++)
            {
                int offset = -1;
                OffLineIO.UpdateCmd(io, io.netAddress, 4, ref offset, "SET_ALARM_STATUS", modes[i, 0]);
                Assert.Equal((short)ErrorCode.NoError, CmdParser.GetSimpleAI_AlarmStatus_DIO(io, ref p));
                Assert.Equal(modes[i, 1], p.rec);
            }
        }
    }
}
