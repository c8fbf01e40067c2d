/*
 * Checks CmdParser, which lists the commands a module model supports and turns a command name into
 * a request string for the chosen protocol. Protocol 0 gives ASCII requests such as "$01M",
 * protocol 1 gives space-separated hex bytes, and protocol 3 gives the same bytes as one
 * colon-prefixed string. Module builds a CIO and runs LoadSupportCmdName on it, and Build runs
 * GetCmdByName on a CmdDebug and returns its cmd field. Further tests cover the scan services and
 * service registers each model loads, and the separate builders for watchdog, PWM, LED, CJC and
 * channel-enable requests.
 */
using System.Collections.Generic;
using System.Linq;
using LANNOTRA;
using Xunit;

namespace Tests
{
    public class CmdParserTests
    {
        /// <summary>
        /// Runs LoadSupportCmdName with a discarded name list so the ID is normalised before any
        /// request is built: "87017/16Ch" becomes "87017" with aiCh 16, and the SetChannelStatusCmd
        /// checks below depend on that. IOAPITests reuses this helper.
        /// </summary>
        public static CIO Module(string id, int protocol)
        {
            CIO io = new CIO();
            io.module.ID = id;
            io.useProtocol = protocol;
            CmdParser.LoadSupportCmdName(io, new List<string>());
            return io;
        }

        /// <summary>
        /// Fails the test, with the command name as the message, if GetCmdByName returns false. A
        /// true result can still leave cmd empty, as the 87017 counter case shows.
        /// </summary>
        static string Build(CIO io, string name)
        {
            CmdDebug p = new CmdDebug(name);
            Assert.True(CmdParser.GetCmdByName(io, ref p), name);
            return p.cmd;
        }

        [Fact]
        public void ListsTheCommandsOfAModel()
        {
            CIO io = new CIO();
            List<string> names = new List<string>();
            io.module.ID = "7060";
            Assert.True(CmdParser.LoadSupportCmdName(io, names));
            // The 7060 lists 23 names, but only the first eight are checked for order and one
            // counter name for presence.
            Assert.Equal(23, names.Count);
            Assert.Equal(new[] { "GET_MODULE_NAME", "GET_MODULE_FIRMWARE", "GET_MODULE_CONFIGURE", "GET_MODULE_PROTOCOL",
                "SET_MODULE_CONFIGURE", "READ_DO", "OUTPUT_DO", "OUTPUT_CH0_DO_BIT" }, names.Take(8));
            Assert.Contains("CLEAR_CH3_DI_COUNTER", names);

            // The "/16Ch" suffix is stripped from the ID and sets aiCh to 16, which is what adds
            // READ_CH15_AI to the list.
            io.module.ID = "87017/16Ch";
            names.Clear();
            Assert.True(CmdParser.LoadSupportCmdName(io, names));
            Assert.Equal("87017", io.module.ID);
            Assert.Equal(16, io.module.aiCh);
            Assert.Contains("READ_CH15_AI", names);

            // An unknown model makes the call return false and adds no names.
            io.module.ID = "9999";
            names.Clear();
            Assert.False(CmdParser.LoadSupportCmdName(io, names));
            Assert.Empty(names);
        }

        [Fact]
        public void BuildsTheRequestsOfA7060()
        {
            CIO io = Module("7060", 0);
            // Under protocol 0 the module address 01 follows the leading character, and the
            // trailing letter or digit picks the command.
            Assert.Equal("$01M", Build(io, "GET_MODULE_NAME"));
            Assert.Equal("$01F", Build(io, "GET_MODULE_FIRMWARE"));
            Assert.Equal("$012", Build(io, "GET_MODULE_CONFIGURE"));
            Assert.Equal("$01P", Build(io, "GET_MODULE_PROTOCOL"));
            Assert.Equal("@01", Build(io, "READ_DO"));
            Assert.Equal("@010", Build(io, "OUTPUT_DO"));
            Assert.Equal("#01A001", Build(io, "OUTPUT_CH0_DO_BIT"));
            Assert.Equal("@01", Build(io, "READ_DI"));
            Assert.Equal("$01L1", Build(io, "READ_DI_HIGH_LATCH"));
            Assert.Equal("$01L0", Build(io, "READ_DI_LOW_LATCH"));
            Assert.Equal("$01C", Build(io, "CLEAR_DI_LATCH"));
            Assert.Equal("#010", Build(io, "READ_CH0_DI_COUNTER"));
            Assert.Equal("$01C0", Build(io, "CLEAR_CH0_DI_COUNTER"));

            // SET_MODULE_CONFIGURE has no fixed form. Its request is the string stored in
            // OffLineIO for MODULE_CONFIG at address 1, returned unchanged.
            int offset = -1;
            OffLineIO.UpdateCmd(io, 1, -1, ref offset, "MODULE_CONFIG", "%0101400600");
            Assert.Equal("%0101400600", Build(io, "SET_MODULE_CONFIGURE"));

            io = Module("7060", 1);
            // Protocol 1 frames read as slave 01, the function code, then a start address and a
            // quantity or value. READ_DO is function 01 over coils 0 to 3, and READ_DI is function
            // 02 over the same range.
            Assert.Equal("01 46 00", Build(io, "GET_MODULE_NAME"));
            Assert.Equal("01 01 00 00 00 04", Build(io, "READ_DO"));
            Assert.Equal("01 02 00 00 00 04", Build(io, "READ_DI"));
            Assert.Equal("01 05 01 00 FF 00", Build(io, "CLEAR_DI_LATCH"));
            // The channel number selects the register: counter 2 is holding register 0002, and
            // clearing it writes FF00 to coil 0202.
            Assert.Equal("01 03 00 02 00 01", Build(io, "READ_CH2_DI_COUNTER"));
            Assert.Equal("01 05 02 02 FF 00", Build(io, "CLEAR_CH2_DI_COUNTER"));

            // Protocol 3 carries the same bytes as protocol 1, with a leading colon and no spaces.
            io = Module("7060", 3);
            Assert.Equal(":014600", Build(io, "GET_MODULE_NAME"));
            Assert.Equal(":010100000004", Build(io, "READ_DO"));
            Assert.Equal(":01050100FF00", Build(io, "CLEAR_DI_LATCH"));

            // A name that the model does not list makes GetCmdByName return false.
            CmdDebug unknown = new CmdDebug("READ_NOTHING");
            Assert.False(CmdParser.GetCmdByName(io, ref unknown));
        }

        [Fact]
        public void BuildsEveryListedCommandOfEveryModel()
        {
            // Every listed name of every model must build under each protocol. The result must be
            // non-empty except for two cases: SET_MODULE_CONFIGURE, which stays empty until a
            // configuration is stored, and READ_GPS under protocols 1 and 3.
            foreach (string id in new[] { "7013", "7017", "87017", "7018Z", "87016", "tAD4P2C2", "7021", "87024", "7060", "7065", "87051", "87057", "7080", "87211" })
            {
                foreach (int protocol in new[] { 0, 1, 3 })
                {
                    CIO io = new CIO();
                    List<string> names = new List<string>();
                    io.module.ID = id;
                    io.useProtocol = protocol;
                    Assert.True(CmdParser.LoadSupportCmdName(io, names));
                    foreach (string name in names)
                    {
                        string cmd = Build(io, name);
                        if (name != "SET_MODULE_CONFIGURE" && !(name == "READ_GPS" && protocol > 0))
                            Assert.False(cmd == string.Empty, id + " " + name);
                    }
                }
            }
            // Under protocol 0, READ_GPS does build, as "#01".
            Assert.Equal("#01", Build(Module("87211", 0), "READ_GPS"));
        }

        [Fact]
        public void SingleChannelModulesAddressTheFirstChannelOverModbus()
        {
            // Over Modbus, a single-channel module still reads register 0000 for channel 0, and
            // 87017 channel 3 reads input register 0003. Under protocol 0 the 7013 request leaves
            // out the channel digit that the 87017 request adds.
            Assert.Equal("01 04 00 00 00 01", Build(Module("7013", 1), "READ_CH0_AI"));
            Assert.Equal("01 03 00 40 00 01", Build(Module("7021", 1), "READ_CH0_AO"));
            Assert.Equal("01 06 00 00 00 00", Build(Module("7021", 1), "OUTPUT_CH0_AO"));
            Assert.Equal("01 04 00 03 00 01", Build(Module("87017", 1), "READ_CH3_AI"));
            Assert.Equal("#01", Build(Module("7013", 0), "READ_CH0_AI"));
            Assert.Equal("#013", Build(Module("87017", 0), "READ_CH3_AI"));
        }

        [Fact]
        public void ModbusTableGivesMixedModulesTheirRegisters()
        {
            // tAD4P2C2 registers come from a per-model table. MFDO channel 1 is coil 0001, the DI
            // status starts at discrete input 0020, and its latch clear is coil 0107 rather than
            // the 7060's 0100.
            CIO io = Module("tAD4P2C2", 1);
            Assert.Equal("01 05 00 01 FF 00", Build(io, "OUTPUT_CH1_MFDO"));
            Assert.Equal("01 01 00 00 00 01", Build(io, "READ_SIMPLE_AI_DO_STATUS"));
            Assert.Equal("01 02 00 20 00 01", Build(io, "READ_SIMPLE_AI_DI_STATUS"));
            Assert.Equal("01 05 01 07 FF 00", Build(io, "CLEAR_DI_LATCH"));
            Assert.Equal("01 05 00 00 FF 00", Build(Module("7080", 1), "OUTPUT_DO"));

            // A model that the table lacks gets no request.
            Assert.Equal(string.Empty, Build(Module("87017", 1), "READ_CH0_DI_COUNTER"));
        }

        [Fact]
        public void LoadsTheScanServices()
        {
            CIO io = new CIO();
            io.module.ID = "7080";
            Assert.True(CmdParser.LoadSupportIOScanService(io));
            Assert.Equal(new[] { "Read Counter 0", "Clear Counter 0", "Read Counter 1", "Clear Counter 1", "Write DO", "Read DO" },
                io.serviceList.Select(x => x.cmdName));

            // A fresh CIO holds the 7060's twelve services. The first of them, DO Bits, carries
            // four memory registers.
            io = new CIO();
            io.module.ID = "7060";
            Assert.True(CmdParser.LoadSupportIOScanService(io));
            Assert.Equal(new[] { "DO Bits", "DI", "DI High Latch", "DI Low Latch", "DI Counter 0", "Clear DI Counter 0" },
                io.serviceList.Take(6).Select(x => x.cmdName));
            Assert.Equal(12, io.serviceList.Count);
            Assert.Equal(4, io.serviceList[0].memRegList.Count);
        }

        [Fact]
        public void LoadsTheServiceRegisters()
        {
            // The four register lists receive discrete inputs, coils, input registers and holding
            // registers, in that order.
            List<string> services = new List<string>();
            List<MemoryReg> discrete = new List<MemoryReg>(), coils = new List<MemoryReg>(), inputs = new List<MemoryReg>(), holding = new List<MemoryReg>();
            CIO io = new CIO();
            io.module.ID = "87017";
            Assert.True(CmdParser.LoadSupportServiceRegister(io, services, discrete, coils, inputs, holding));
            Assert.Equal(new[] { "AI" }, services);
            // 87017 without a channel suffix gives eight input registers.
            Assert.Equal(8, inputs.Count);

            // Only services and inputs are cleared. The exact discrete and holding lists asserted
            // below show that the 87017 call put nothing in them.
            services.Clear();
            inputs.Clear();
            io.module.ID = "7060";
            Assert.True(CmdParser.LoadSupportServiceRegister(io, services, discrete, coils, inputs, holding));
            Assert.Equal(new[] { "DI 0", "DI 1", "DI 2", "DI 3" }, discrete.Select(x => x.regName));
            Assert.Equal(4 * 3 + 4, coils.Count);
            Assert.Equal(new[] { "DI Counter 0", "DI Counter 1", "DI Counter 2", "DI Counter 3" }, holding.Select(x => x.regName));
            Assert.Empty(inputs);
        }

        [Fact]
        public void BuildsTheOtherRequests()
        {
            CIO io = Module("7060", 0);
            // One CmdDebug is reused and each builder overwrites p.cmd, so every assertion checks
            // only the latest call.
            CmdDebug p = new CmdDebug("");
            bool status = false;
            CmdParser.GetWDTTimer(io, ref p);
            Assert.Equal("~012", p.cmd);
            CmdParser.GetWDTStatus(io, ref p, ref status);
            Assert.Equal("~010", p.cmd);
            CmdParser.ResetWDT(io, ref p);
            Assert.Equal("~011", p.cmd);
            CmdParser.HostOK(io, ref p);
            Assert.Equal("~**", p.cmd);
            // The argument 1 appears as C1 in the request. The duty 50.0, frequency 001000 and
            // pulse count 0000 are built without being passed in.
            CmdParser.SetPWMDuty(io, ref p, 1);
            Assert.Equal("$01C1D50.0", p.cmd);
            CmdParser.SetPWMFrequency(io, ref p, 1);
            Assert.Equal("$01C1F001000", p.cmd);
            CmdParser.SetPWMPulseCount(io, ref p, 1);
            Assert.Equal("$01C1P0000", p.cmd);
            CmdParser.SetPWMStart(io, ref p, 1);
            Assert.Equal("@01DO01", p.cmd);
            CmdParser.SyncPWMStart(io, ref p);
            Assert.Equal("$01Y1", p.cmd);
            CmdParser.GetPWMDIOStatus(io, ref p);
            Assert.Equal("@01DI", p.cmd);
            CmdParser.SetLEDDataCmd(io, ref p, "1234");
            Assert.Equal("$0191234", p.cmd);
            CmdParser.GetCJCTemperatureCmd(io, ref p);
            Assert.Equal("$013", p.cmd);
            CmdParser.GetINIPinCmd(io, ref p);
            Assert.Equal("$01I", p.cmd);

            // The channel-enable mask sets one bit per AI channel. 03FF has ten bits set for the
            // 7018Z, and FFFFF has twenty for "87017/20Ch".
            io = Module("7018Z", 0);
            CmdParser.SetChannelStatusCmd(io, ref p);
            Assert.Equal("$01503FF", p.cmd);
            io = Module("87017/20Ch", 0);
            CmdParser.SetChannelStatusCmd(io, ref p);
            Assert.Equal("$0150FFFFF", p.cmd);

            // The Modbus form is function 46, then 26, then the mask bytes: 03 FF for the 7018Z
            // and 0000FFFF for 16 channels.
            io = Module("7018Z", 1);
            CmdParser.SetChannelStatusCmd(io, ref p);
            Assert.Equal("01 46 26 03 FF", p.cmd);
            io = Module("87017/16Ch", 3);
            CmdParser.SetChannelStatusCmd(io, ref p);
            Assert.Equal(":0146260000FFFF", p.cmd);
            // pwmCh is set to 4 here, and the PWM coil reads and the multi-coil write below all
            // carry a quantity of 4.
            io.module.pwmCh = 4;
            CmdParser.ModGetWDTTimer(io, ref p);
            Assert.Equal(":010301E80001", p.cmd);
            CmdParser.ModGetWDTEnableStatus(io, ref p);
            Assert.Equal(":010101040001", p.cmd);
            CmdParser.GetWDTStatus(io, ref p, ref status);
            Assert.Equal(":0101010D0001", p.cmd);
            CmdParser.ResetWDT(io, ref p);
            Assert.Equal(":0105010DFF00", p.cmd);
            // Duty 50.0 becomes 01F4 (500) in register 020D. Frequency 1000 is written as 000003E8
            // across two registers from 02E6, using function 10 with byte count 04.
            CmdParser.SetPWMDuty(io, ref p, 1);
            Assert.Equal(":0106020D01F4", p.cmd);
            CmdParser.SetPWMFrequency(io, ref p, 3);
            Assert.Equal(":011002E6000204000003E8", p.cmd);
            CmdParser.SetPWMStart(io, ref p, 1);
            Assert.Equal(":010F000000040101", p.cmd);
            CmdParser.SyncPWMStart(io, ref p);
            Assert.Equal(":01050121FF00", p.cmd);
            CmdParser.GetPWMDO(io, ref p);
            Assert.Equal(":010100000004", p.cmd);
            CmdParser.GetPWMDI(io, ref p);
            Assert.Equal(":010100200004", p.cmd);
            // LED data "1234" is sent as register value 04D2, which is 1234 in hex.
            CmdParser.SetLEDDataCmd(io, ref p, "1234");
            Assert.Equal(":010601EF04D2", p.cmd);
            CmdParser.GetCJCTemperatureCmd(io, ref p);
            Assert.Equal(":010400800001", p.cmd);
        }
    }
}
