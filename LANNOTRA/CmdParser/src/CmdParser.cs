/*
 * Builds the request text for serial I/O modules from a command name, the module's channel counts,
 * its address and the protocol setting, and works out which command names, scan services and
 * register maps a module ID supports. Each builder reads io (netAddress, useProtocol, slotLocate
 * and io.module) and writes its result into p.cmd. When useProtocol is below 1 the result is an
 * ASCII command starting with $, #, @ or ~; otherwise the Modbus helpers in ModUtil fill p.
 * GetCmdByName routes a name such as READ_CH3_AI to the matching builder, and each name
 * LoadSupportCmdName adds matches one of its branches. The three Load methods reload the module
 * INI for the base ID and set moduleType to -1, which the builders test to choose the plain-module
 * form over the slot form. GetMulti_AI_DOStatus, GetAIAlarmON_HiLo and the ASCII path of
 * GetSimpleAI_AlarmStatus_DIO also send the request through IOAPI and decode the reply.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LANNOTRA
{
    /// <summary>
    /// Has no fields of its own. Every method works on the io and p objects passed in, plus the
    /// lists handed to the Load methods.
    /// </summary>
    public static class CmdParser
    {
        /// <summary>
        /// Maps a command name from the supported-command list to the request text stored in p.cmd.
        /// It returns true when the name matched a known family. The Modbus read and write helpers
        /// may send nothing yet and only fill p.
        /// </summary>
        public static bool GetCmdByName(CIO io, ref CmdDebug p)
        {
            // retval turns true as soon as a branch matches, even when no channel could be parsed
            // and no builder ran. So true means the name was recognized, not that p.cmd was
            // filled.
            bool retval = false;
            // ch is shared by every channel branch and stays 0 until a name part is parsed.
            short ch = 0;
            // Exact names are tested ahead of the prefix patterns that could also match them. For
            // example, READ_SIMPLE_AI_DI_STATUS is claimed before the READ/_AI test, and
            // READ_EXCITATION_AO is claimed before the READ/_AO test.
            if (p.cmdName == "GET_MODULE_NAME")
            {
                retval = true;
                GetModuleNameCmd(io, ref p);
            }
            else if (p.cmdName == "GET_MODULE_FIRMWARE")
            {
                retval = true;
                GetFirmwareCmd(io, ref p); 
            }
            else if (p.cmdName == "GET_MODULE_CONFIGURE")
            {
                retval = true;
                GetModuleConfigCmd(io, ref p);
            }
            else if (p.cmdName == "GET_MODULE_PROTOCOL")
            {
                retval = true;
                GetModuleProtocolCmd(io, ref p);
            }
            else if (p.cmdName == "SET_MODULE_CONFIGURE")
            {
                retval = true;
                SetModuleConfigCmd(io, ref p); 
            }
            else if (p.cmdName == "GET_CHANNEL_ENABLE_STATUS")
            {
                retval = true;
                GetChannelStatusCmd(io, ref p);
            }
            else if (p.cmdName == "SET_CHANNEL_ENABLE_STATUS")
            {
                retval = true;
                SetChannelStatusCmd(io, ref p);
            }
            else if (p.cmdName == "READ_SIMPLE_AI_DO_STATUS" || p.cmdName == "READ_SIMPLE_AI_DI_STATUS")
            {
                retval = true;
                GetSimpleAI_AlarmStatus_DIO(io, ref p); 
            }
            // Read AI 
            else if (p.cmdName.Substring(0, 4) == "READ" && p.cmdName.IndexOf("_AI") >= 0 && p.cmdName.IndexOf("SIMPLE") < 0)
            {
                // A name that reaches the prefix tests must have at least four characters, or
                // Substring throws ArgumentOutOfRangeException; the CLEAR and OUTPUT tests further
                // down need five and six. The SIMPLE exclusion keeps the status names out of this
                // branch even though they contain _AI.
                retval = true;
                // READ_AI_ALL goes to the all-channel read; any other READ name containing _AI is
                // a single-channel read.
                if (p.cmdName.IndexOf("ALL") >= 0)
                    ReadAI_ALLCmd(io, ref p);
                else
                {
                    // Single-channel modules ignore any channel in the name and pass -1. ReadAICmd
                    // turns -1 into register 0 under Modbus, and into a request with no channel
                    // digit for 7016, 7016P and tAD2.
                    if (io.module.aiCh == 1)
                        ReadAICmd(io, ref p, -1);
                    else
                    {
                        string[] values = p.cmdName.Split('_');
                        if (values.Length >= 3)
                        {
                            // Split('_') of READ_CH12_AI gives READ, CH12 and AI; Substring(2)
                            // drops the CH and Convert.ToInt16 yields 12. A middle part without
                            // digits after its first two characters makes the conversion throw.
                            ch = Convert.ToInt16(values[1].Substring(2));
                            ReadAICmd(io, ref p, ch);
                        }
                    }
                }
            }
            else if (p.cmdName == "OUTPUT_EXCITATION_AO")
            {
                retval = true;
                // The excitation output uses the ASCII builder when useProtocol is below 1.
                // Otherwise it uses the hex Modbus writer with channel -1.
                if (io.useProtocol < 1)
                    Set16_ExcitationAOCmd(io, ref p);
                else
                    Write_AOHexCmd(io, ref p, -1);
            }
            else if (p.cmdName == "READ_EXCITATION_AO")
            {
                retval = true;
                // Channel -1 is clamped to 0 by the Modbus form of Read_AOCmd. It therefore reads
                // register 32 on modules with AI channels and 64 on the rest.
                Read_AOCmd(io, ref p, -1);
            }
            // Counter
            else if (p.cmdName.Substring(0, 4) == "READ" && p.cmdName.IndexOf("_COUNTER") >= 0 && p.cmdName.IndexOf("_DI") < 0)
            {
                // The _DI exclusion leaves READ_CHn_DI_COUNTER names for the DI counter branch
                // further down. This branch takes READ_CHn_COUNTER, so READ_CH1_COUNTER reads
                // counter channel 1.
                retval = true;
                string[] values = p.cmdName.Split('_');
                if (values.Length >= 3)
                {
                    ch = Convert.ToInt16(values[1].Substring(2));
                    GetCounter_Freq_CFCmd(io, ref p, ch);
                }
            }
            // Clear Counter
            else if (p.cmdName.Substring(0, 5) == "CLEAR" && p.cmdName.IndexOf("_COUNTER") >= 0 && p.cmdName.IndexOf("_DI") < 0)
            {
                retval = true;
                string[] values = p.cmdName.Split('_');
                if (values.Length >= 3)
                {
                    ch = Convert.ToInt16(values[1].Substring(2));
                }
                // Unlike the other channel branches, this builder runs even when the name has
                // fewer than three parts, and then uses channel 0. CLEAR_COUNTER, for example,
                // clears channel 0.
                ClearCounter_CFCmd(io, ref p, ch);
            }
            // Read DI counter
            else if (p.cmdName.Substring(0, 4) == "READ" && p.cmdName.IndexOf("_DI_COUNTER") >= 0)
            {
                // Matches READ_CHn_DI_COUNTER. The channel comes from the second part as in the AI
                // branch, so READ_CH5_DI_COUNTER gives 5.
                retval = true;
                string[] values = p.cmdName.Split('_');
                if (values.Length >= 3)
                {
                    ch = Convert.ToInt16(values[1].Substring(2));
                    ReadDICntCmd(io, ref p, ch);
                }
            }
            // Clear DI counter
            else if (p.cmdName.Substring(0, 5) == "CLEAR" && p.cmdName.IndexOf("_DI_COUNTER") >= 0)
            {
                retval = true;
                string[] values = p.cmdName.Split('_');
                if (values.Length >= 3)
                {
                    ch = Convert.ToInt16(values[1].Substring(2));
                    ClearDICntCmd(io, ref p, ch);
                }
            }
            // Read DI
            else if (p.cmdName == "READ_DI")
            {
                retval = true;
                ReadDICmd(io, ref p);
            }
            // DI Latch High
            else if (p.cmdName == "READ_DI_HIGH_LATCH")
            {
                retval = true;
                // 1 selects the high latch and 0 the low latch. ReadDILatchCmd puts this digit
                // straight into $xxL1 or $xxL0, or uses it to choose start coil 64 or 96 under
                // Modbus.
                ReadDILatchCmd(io, ref p, 1);
            }
            // DI Latch low
            else if (p.cmdName == "READ_DI_LOW_LATCH")
            {
                retval = true;
                ReadDILatchCmd(io, ref p, 0);
            }
            // Clear DI Latch 
            else if (p.cmdName == "CLEAR_DI_LATCH")
            {
                retval = true;
                ClearDILatch(io, ref p);
            }
            // Write DO
            else if (p.cmdName.Substring(0, 6) == "OUTPUT" && p.cmdName.IndexOf("_DO_BIT") >= 0)
            {
                // OUTPUT_CHn_DO_BIT writes one output bit. OUTPUT_CH9_DO_BIT gives ch 9, which
                // WriteDOBitCmd encodes as bit 1 of group B.
                retval = true;
                string[] values = p.cmdName.Split('_');
                if (values.Length >= 3)
                {
                    ch = Convert.ToInt16(values[1].Substring(2));
                    WriteDOBitCmd(io, ref p, ch);
                }
            }
            // Write MFDO
            else if (p.cmdName.Substring(0, 6) == "OUTPUT" && p.cmdName.IndexOf("_MFDO") >= 0)
            {
                // OUTPUT_CHn_MFDO names are only listed for modules that mix DO with AI or AO and
                // use a Modbus protocol; see LoadSupportCmdName.
                retval = true;
                string[] values = p.cmdName.Split('_');
                if (values.Length >= 3)
                {
                    ch = Convert.ToInt16(values[1].Substring(2));
                    SetAI_DOOutputCmd(io, ref p, ch);
                }
            }
            // Read DO
            else if (p.cmdName == "READ_DO")
            {
                retval = true;
                ReadDOCmd(io, ref p);
            }
            else if (p.cmdName == "OUTPUT_DO")
            {
                retval = true;
                // Writes the whole DO port. For modules that also have AI, AO or counter channels,
                // WriteDOCmd hands the work to SetAI_DOOutputCmd with channel -1.
                WriteDOCmd(io, ref p);
            }
            // Read AO
            else if (p.cmdName.Substring(0, 4) == "READ" && p.cmdName.IndexOf("_AO") >= 0)
            {
                // Any READ name containing _AO arrives here, so READ_AO_ALL and READ_CHn_AO share
                // this branch. READ_EXCITATION_AO was already taken by its exact test above.
                retval = true;
                // A single-AO module ignores the channel in the name and reads with -1;
                // READ_AO_ALL is only routed to the all-channel read when there are several
                // outputs.
                if (io.module.aoCh == 1)
                    Read_AOCmd(io, ref p, -1);
                else if (p.cmdName == "READ_AO_ALL")
                    Read_AOCmdALL(io, ref p);
                else
                {
                    string[] values = p.cmdName.Split('_');
                    if (values.Length >= 3)
                    {
                        ch = Convert.ToInt16(values[1].Substring(2));
                        Read_AOCmd(io, ref p, ch);
                    }
                }
            }
            // Read Last AO
            else if (p.cmdName.Substring(0, 4) == "READ" && p.cmdName.IndexOf("_LAST_AO") >= 0)
            {
                retval = true;
                if (io.module.aoCh == 1)
                    Read_LastAOCmd(io, ref p, -1);
                else if (p.cmdName == "READ_LAST_AO_ALL")
                    Read_LastAOCmdALL(io, ref p);
                else
                {
                    string[] values = p.cmdName.Split('_');
                    if (values.Length >= 3)
                    {
                        ch = Convert.ToInt16(values[1].Substring(2));
                        Read_LastAOCmd(io, ref p, ch);
                    }
                }
            }
            // Write AO
            else if (p.cmdName.Substring(0, 6) == "OUTPUT" && p.cmdName.IndexOf("_AO") >= 0)
            {
                // Single-AO modules write with channel -1, which Write_AOCmd clamps to register 0
                // under Modbus (or uses 32 for IDs containing 7016). OUTPUT_AO_ALL goes to the hex
                // writer for all channels.
                retval = true;
                if (io.module.aoCh == 1)
                    Write_AOCmd(io, ref p, -1);
                else if (p.cmdName == "OUTPUT_AO_ALL")
                    Write_AOHexCmdALL(io, ref p);
                else
                {
                    string[] values = p.cmdName.Split('_');
                    if (values.Length >= 3)
                    {
                        ch = Convert.ToInt16(values[1].Substring(2));
                        Write_AOCmd(io, ref p, ch);
                    }
                }
            }
            else if (p.cmdName == "READ_GPS")
            {
                retval = true;
                Get_GPS_DataCmd(io, ref p);
            }
            
            return retval;
        }

        // Load Support Command in INI file.
        public static bool LoadSupportCmdName(CIO io, List<string> cmdList)
        {
            // Fills cmdList with the names GetCmdByName accepts for the module in io.module.ID,
            // and returns whether its INI entry loaded; on false nothing is added. Names are only
            // appended, so a list reused across calls keeps older entries and can hold duplicates.
            bool retval = false;
            short i = 0;
            string module = io.module.ID;
            // An ID such as 87017/8Ch is split. The part before the slash replaces io.module.ID in
            // place and selects the INI entry. The suffix then sets aiCh to 8, 16, 10 or 20, after
            // the load so the suffix wins; any other suffix keeps the loaded count. Because the ID
            // is rewritten, later calls on the same io see only the base ID.
            if (module.IndexOf("/") >= 0)
            {
                string[] values = module.Split('/');
                io.module.ID = values[0];
                retval = Document.LoadModuleINI(io.module.ID, ref io);
                if (values[1] == "8Ch")
                    io.module.aiCh = 8;
                else if (values[1] == "16Ch")
                    io.module.aiCh = 16;
                else if (values[1] == "10Ch")
                    io.module.aiCh = 10;
                else if (values[1] == "20Ch")
                    io.module.aiCh = 20;
            }
            else
                retval = Document.LoadModuleINI(io.module.ID, ref io);
            if (retval) // have this module.
             {
                // moduleType -1 makes the builders choose the plain-module ASCII forms. The slot
                // forms with S and slotLocate are used only when it holds another value.
                io.module.moduleType = -1;
                cmdList.Add("GET_MODULE_NAME");
                cmdList.Add("GET_MODULE_FIRMWARE");
                // Configuration, protocol and set-configuration names are offered only when
                // useProtocol is below 1.
                if (io.useProtocol < 1)
                {
                    cmdList.Add("GET_MODULE_CONFIGURE");
                    cmdList.Add("GET_MODULE_PROTOCOL");
                    cmdList.Add("SET_MODULE_CONFIGURE");
                }
                // DO-only modules (no AI and no AO) get whole-port and per-bit commands; 8 DO
                // channels give OUTPUT_CH0_DO_BIT through OUTPUT_CH7_DO_BIT. Modules that mix DO
                // with AI or AO get DO names only under a Modbus protocol, as the simple status
                // read and one MFDO write per channel.
                if (io.module.doCh > 0 && io.module.aiCh == 0 && io.module.aoCh == 0)
                {
                    cmdList.Add("READ_DO");
                    cmdList.Add("OUTPUT_DO");
                    for (i = 0; i < io.module.doCh; i++)
                    {
                        cmdList.Add("OUTPUT_CH" + i.ToString() + "_DO_BIT");
                    }
                }
                else if (io.module.doCh > 0 && (io.module.aiCh > 0 || io.module.aoCh > 0))
                {
                    if (io.useProtocol > 0)
                    {
                        cmdList.Add("READ_SIMPLE_AI_DO_STATUS");
                        for (i = 0; i < io.module.doCh; i++)
                        {
                            cmdList.Add("OUTPUT_CH" + i.ToString() + "_MFDO");
                        }
                    }
                }
                // For diCh 2, the loop adds READ_CH0_DI_COUNTER, CLEAR_CH0_DI_COUNTER,
                // READ_CH1_DI_COUNTER and CLEAR_CH1_DI_COUNTER in that order, after the four latch
                // and read names.
                if (io.module.diCh > 0 && io.module.aiCh == 0 && io.module.aoCh == 0)  // DI only
                {
                    cmdList.Add("READ_DI");
                    cmdList.Add("READ_DI_HIGH_LATCH");
                    cmdList.Add("READ_DI_LOW_LATCH");
                    cmdList.Add("CLEAR_DI_LATCH");
                    for (i = 0; i < io.module.diCh; i++)
                    {
                        cmdList.Add("READ_CH" + i.ToString() + "_DI_COUNTER");
                        cmdList.Add("CLEAR_CH" + i.ToString() + "_DI_COUNTER");
                    }
                }
                else if (io.module.diCh > 0 && (io.module.aiCh > 0 || io.module.aoCh > 0)) // AI, AO with DI, use Simple AI Cmd
                {
                    // Mixed DI modules need useProtocol above 0. With the ASCII protocol they get
                    // no DI names at all.
                    if (io.useProtocol > 0)
                    {
                        cmdList.Add("READ_SIMPLE_AI_DI_STATUS");
                        cmdList.Add("READ_DI_HIGH_LATCH");
                        cmdList.Add("READ_DI_LOW_LATCH");
                        cmdList.Add("CLEAR_DI_LATCH");
                        for (i = 0; i < io.module.diCh; i++)
                        {
                            cmdList.Add("READ_CH" + i.ToString() + "_DI_COUNTER");
                            cmdList.Add("CLEAR_CH" + i.ToString() + "_DI_COUNTER");
                        }
                    }
                    
                }
                if (io.module.aiCh > 0)
                {
                    // Channel enable commands are offered only for modules with 4 or more AI
                    // channels.
                    if (io.module.aiCh >= 4)
                    {
                        cmdList.Add("GET_CHANNEL_ENABLE_STATUS");
                        cmdList.Add("SET_CHANNEL_ENABLE_STATUS");
                    }
                    // Single-channel modules and any ID containing 7016 get only READ_CH0_AI. The
                    // rest get READ_AI_ALL plus READ_CH0_AI to READ_CH{aiCh-1}_AI, so 8 channels
                    // give nine AI names.
                    if (io.module.aiCh == 1 || io.module.ID.IndexOf("7016") >= 0)
                    {
                        cmdList.Add("READ_CH0_AI");
                    }
                    else
                    {
                        cmdList.Add("READ_AI_ALL");
                        if (io.module.aiCh <= 16)
                        {
                            for (i = 0; i < io.module.aiCh; i++)
                                cmdList.Add("READ_CH" + i.ToString() + "_AI");
                        }
                        else
                        {
                            for (i = 0; i < io.module.aiCh; i++)
                                cmdList.Add("READ_CH" + i.ToString() + "_AI");
                        }
                    }
                }
                if (io.module.aoCh > 0)
                {
                    // Any ID containing 16, such as 87016, offers only the excitation pair. Other
                    // AO modules get READ_CHn_AO and OUTPUT_CHn_AO for each channel, plus the two
                    // _ALL names when useProtocol is above 0.
                    if (io.module.ID.IndexOf("16") >= 0)
                    {
                        cmdList.Add("OUTPUT_EXCITATION_AO");
                        cmdList.Add("READ_EXCITATION_AO");
                    }
                    else
                    {
                        if (io.useProtocol > 0)
                        {
                            cmdList.Add("READ_AO_ALL");
                            cmdList.Add("OUTPUT_AO_ALL");
                        }
                            for (i = 0; i < io.module.aoCh; i++)
                            {
                                cmdList.Add("READ_CH" + i.ToString() + "_AO");
                                cmdList.Add("OUTPUT_CH" + i.ToString() + "_AO");
                            }
                    }
                }
                // Each counter channel adds a read and a clear name; 2 counters give
                // READ_CH0_COUNTER, CLEAR_CH0_COUNTER, READ_CH1_COUNTER and CLEAR_CH1_COUNTER.
                if (io.module.cfCh > 0)
                {
                    for (i = 0; i < io.module.cfCh; i++)
                    {
                        cmdList.Add("READ_CH" + i.ToString() + "_COUNTER");
                        cmdList.Add("CLEAR_CH" + i.ToString()+ "_COUNTER");
                    }
                }
                // The GPS read is offered when the ID contains READ_GPS or equals 87211.
                if (io.module.ID.IndexOf("READ_GPS") >= 0 || io.module.ID == "87211")
                {
                    cmdList.Add("READ_GPS");
                }

            }
            return retval;
        }

        /// <summary>
        /// Appends scan-service entries to io.serviceList for the module IDs in the switch, and
        /// returns true only for those IDs. Any other ID returns false and leaves the list and
        /// moduleType as they were. The result of LoadModuleINI is not checked, so the return value
        /// depends only on the base ID. The slash suffix is handled the same way as in
        /// LoadSupportCmdName.
        /// </summary>
        public static bool LoadSupportIOScanService(CIO io)
        {
            bool retval = false;
            short i;
            CmdDebug p = new CmdDebug("");
            string module = io.module.ID;
            if (module.IndexOf("/") >= 0)
            {
                string[] values = module.Split('/');
                io.module.ID = values[0];
                Document.LoadModuleINI(io.module.ID, ref io);
                if (values[1] == "8Ch")
                    io.module.aiCh = 8;
                else if (values[1] == "16Ch")
                    io.module.aiCh = 16;
                else if (values[1] == "10Ch")
                    io.module.aiCh = 10;
                else if (values[1] == "20Ch")
                    io.module.aiCh = 20;
            }
            else
                Document.LoadModuleINI(io.module.ID, ref io);
            switch (io.module.ID)
            {
                case "87082":
                case "7080":
                case "7080D":
                case "7080B":
                case "7080BD":
                case "87084":
                case "7084":
                case "7084B":
                    retval = true;
                    io.module.moduleType = -1;
                    // Each counter channel adds two entries in order. The read entry is one 4-byte
                    // DWord held in 2 holding registers; the clear entry is one coil. Names use
                    // hex, so channel 10 becomes Read Counter A, and cfCh 2 yields Read Counter 0,
                    // Clear Counter 0, Read Counter 1, Clear Counter 1.
                    for (i = 0; i < io.module.cfCh; i++)
                    {
                        p = new CmdDebug("Read Counter " + i.ToString("X"));
                        p.useSharedMemory = true;
                        p.registerType = RegType.Holding;
                        p.dataSize = 4;
                        p.registerCount = 2;
                        p.dataType = UseDataType.DWord;
                        io.serviceList.Add(p);
                        p = new CmdDebug("Clear Counter " + i.ToString("X"));
                        p.useSharedMemory = true;
                        p.registerType = RegType.Coil;
                        p.dataSize = 1;
                        p.registerCount = 1;
                        p.dataType = UseDataType.Byte;
                        io.serviceList.Add(p);
                    }
                    // Only IDs containing 7080 or 87082 (7080, 7080D, 7080B, 7080BD and 87082) add
                    // DO entries after the counters. 7084 and 87084 get counters only. Write DO
                    // spans doCh coils.
                    if (io.module.ID.IndexOf("7080") >= 0 || io.module.ID.IndexOf("87082") >= 0)
                    {
                        p = new CmdDebug("Write DO");
                        p.useSharedMemory = true;
                        p.registerType = RegType.Coil;
                        p.dataSize = 1;
                        p.dataType = UseDataType.DWord;
                        p.registerCount = io.module.doCh;
                        io.serviceList.Add(p);
                        // Read DO
                        p = new CmdDebug("Read DO");
                        p.useSharedMemory = true;
                        p.registerType = RegType.Coil;
                        p.dataSize = 1;
                        p.dataType = UseDataType.Byte;
                        io.serviceList.Add(p);
                    }
                    break;
                case "87002":
                case "7002":
                case "tAD4P2C2":
                    // These IDs are accepted, but only moduleType and the return value change; no
                    // entries are added.
                    io.module.moduleType = -1;
                    retval = true;
                    break;
                case "87013":
                case "87015":
                case "87015P":
                case "7015":
                case "7015P":
                case "87015T":
                case "87017":
                case "87017A5":
                case "87017D":
                case "87017E5":
                case "87017ML":
                case "87017R":
                case "87017RC":
                case "87017Z":
                case "87018":
                case "7018":
                case "7018R":
                case "7018BL":
                case "87018R":
                case "7018P":
                case "87018P":
                case "87019R":
                case "87019":
                case "87019P":
                case "7019R":
                case "87019Z":
                case "7019Z":
                case "87018Z":
                case "7018Z":
                case "7017":
                case "7017A5":
                case "7017C":
                case "7017F":
                case "7017FC":
                case "7017HL":
                case "7017R":
                case "7017RC":
                case "7017Z":
                case "tAD5":
                case "tAD8":
                case "tAD5C":
                case "tAD8C":
                case "tTH8":
                case "87005":
                case "7005":
                case "87016":
                case "7016":
                case "7016D":
                case "7016P":
                case "7016PD":
                case "7011":
                case "7011P":
                case "7011D":
                case "7011PD":
                case "7012":
                case "7012D":
                case "7012F":
                case "7012FD":
                case "7014":
                case "7014D":
                case "7013":
                case "7013D":
                case "7013P":
                case "7013PD":
                case "7033":
                case "7033D":
                    // The analog-input IDs also add no scan entries here. Their AI registers come
                    // from LoadSupportServiceRegister.
                    io.module.moduleType = -1;
                    retval = true;
                    break;
                case "7058":
                case "7058D":
                case "7059":
                case "7059D":
                case "87040":
                case "87046":
                case "87046W":
                case "87051":
                case "87052":
                case "87053":
                case "87053ML":
                case "87053A5":
                case "87053E5":
                case "87058":
                case "87059":
                case "7041":
                case "7041D":
                case "7051":
                case "7051D":
                case "7052":
                case "7052D":
                case "7053":
                case "7053D":
                case "87041":
                case "87037":
                case "87057P":
                case "87057":
                case "87061":
                case "87042":
                case "7043":
                case "7043D":
                case "7045":
                case "7045D":
                case "7042":
                case "7042D":
                case "7061":
                case "7061D":
                case "87064":
                case "87065":
                case "87066":
                case "87068":
                case "87069":
                case "7066":
                case "7066D":
                case "7067":
                case "7067D":
                case "87054":
                case "87055":
                case "87063":
                case "7055":
                case "7055D":
                case "7044":
                case "7044D":
                case "7050":
                case "7050A":
                case "7050AD":
                case "7050D":
                case "7065":
                case "7065A":
                case "7065AD":
                case "7065B":
                case "7065BD":
                case "7065D":
                case "7063":
                case "7063A":
                case "7063AD":
                case "7063B":
                case "7063BD":
                case "7063D":
                case "7060":
                case "7060D":
                case "2060":
                case "ZT-2060":
                case "tC8":
                case "tR5":
                case "tP3R3":
                case "tP8":
                case "tP4C4":
                case "tP4A4":
                case "tP2R2":
                case "tP2POR2":
                case "tP3POR3":
                    io.module.moduleType = -1;
                    retval = true;
                    // Entries from here on set useSharedMemory false and carry one MemoryReg per
                    // channel in memRegList. The counter entries above use shared memory and have
                    // no list.
                    if (io.module.doCh > 0) // DO
                    {
                        p = new CmdDebug("DO Bits");
                        p.memRegList = new List<MemoryReg>();
                        p.useSharedMemory = false;
                        p.registerType = RegType.Coil;
                        p.dataSize = 1;
                        p.dataType = UseDataType.Byte;
                        p.registerCount = io.module.doCh;
                        // DO registers are named in hex, so channel 10 is DO A.
                        for (i = 0; i < io.module.doCh; i++)
                        {
                            MemoryReg x = new MemoryReg("DO " + i.ToString("X"));
                            x.regType = RegType.Coil;
                            x.RegCount = 1;
                            p.memRegList.Add(x);
                        }
                        io.serviceList.Add(p);
                    }
                    // A DI module adds the DI, DI High Latch and DI Low Latch entries, each
                    // holding diCh one-bit registers, then a counter and a clear entry per
                    // channel. For diCh 2, serviceList grows by DI, DI High Latch, DI Low Latch,
                    // DI Counter 0, Clear DI Counter 0, DI Counter 1 and Clear DI Counter 1.
                    if (io.module.diCh > 0) // DI
                    {
                        p = new CmdDebug("DI");
                        p.memRegList = new List<MemoryReg>();
                        p.useSharedMemory = false;
                        // The DI states are discrete inputs, while both latch sets below are
                        // coils.
                        p.registerType = RegType.Discrete_Input;
                        p.dataSize = 1;
                        p.dataType = UseDataType.Byte;
                        p.registerCount = io.module.diCh;
                        for (i = 0; i < io.module.diCh; i++)
                        {
                            MemoryReg x = new MemoryReg("DI " + i.ToString("X"));
                            x.regType = RegType.Discrete_Input;
                            x.RegCount = 1;
                            p.memRegList.Add(x);
                        }
                        io.serviceList.Add(p);

                        p = new CmdDebug("DI High Latch");
                        p.memRegList = new List<MemoryReg>();
                        p.useSharedMemory = false;
                        p.registerType = RegType.Coil;
                        p.dataSize = 1;
                        p.dataType = UseDataType.Byte;
                        p.registerCount = io.module.diCh;
                        for (i = 0; i < io.module.diCh; i++)
                        {
                            MemoryReg x = new MemoryReg("DI High Latch " + i.ToString("X"));
                            x.regType = RegType.Coil;
                            x.RegCount = 1;
                            p.memRegList.Add(x);
                        }
                        io.serviceList.Add(p);

                        p = new CmdDebug("DI Low Latch");
                        p.memRegList = new List<MemoryReg>();
                        p.useSharedMemory = false;
                        p.registerType = RegType.Coil;
                        p.dataSize = 1;
                        p.dataType = UseDataType.Byte;
                        p.registerCount = io.module.diCh;
                        for (i = 0; i < io.module.diCh; i++)
                        {
                            MemoryReg x = new MemoryReg("DI Low Latch " + i.ToString("X"));
                            x.regType = RegType.Coil;
                            x.RegCount = 1;
                            p.memRegList.Add(x);
                        }
                        io.serviceList.Add(p);

                        for (i = 0; i < io.module.diCh; i++)
                        {
                            // The entry name uses a decimal index but its MemoryReg uses hex. At
                            // channel 10, the entry is DI Counter 10 and its register is DI
                            // Counter A. Each counter is one 2-byte Word in a single holding
                            // register.
                            p = new CmdDebug("DI Counter " + i.ToString());
                            p.memRegList = new List<MemoryReg>();
                            p.useSharedMemory = false;
                            p.registerType = RegType.Holding;
                            p.dataSize = 2;
                            p.dataType = UseDataType.Word;
                            p.registerCount = 1;
                            MemoryReg x = new MemoryReg("DI Counter " + i.ToString("X"));
                            x.regType = RegType.Holding;
                            x.RegCount = 1;
                            p.memRegList.Add(x);
                            io.serviceList.Add(p);

                            p = new CmdDebug("Clear DI Counter " + i.ToString());
                            p.memRegList = new List<MemoryReg>();
                            p.useSharedMemory = false;
                            p.registerType = RegType.Coil;
                            p.dataSize = 1;
                            p.dataType = UseDataType.Byte;
                            p.registerCount = 1;
                            x = new MemoryReg("Clear DI Counter " + i.ToString("X"));
                            x.regType = RegType.Coil;
                            x.RegCount = 1;
                            p.memRegList.Add(x);
                            io.serviceList.Add(p);
                        }
                    }
                    break;
                case "7021":
                case "7022":
                case "7024":
                case "7024L":
                case "7024R":
                case "7024U":
                case "7028":
                case "7021P":
                case "7021A":
                case "7026":
                case "87022":
                case "87024":
                case "87024C":
                case "87024D":
                case "87024U":
                case "87026":
                case "87026P":
                case "87028C":
                case "87028U":
                case "87028V":
                case "87028V2":
                case "tDA1P1R1":
                case "Z2026":
                case "ZT-2026":
                    // The analog-output IDs are accepted with no scan entries.
                    io.module.moduleType = -1;
                    retval = true;
                    break;
                case "87211":
                    io.module.moduleType = -1;
                    retval = true;
                    break;

            }
            return retval;

        }
        
        /// <summary>
        /// Sorts the module's registers into four caller-supplied lists by Modbus table, and adds
        /// one service name per group to serviceList. It returns true only for the IDs in the
        /// switch and only appends to the lists. The ID split and INI reload match the other Load
        /// methods.
        /// </summary>
        public static bool LoadSupportServiceRegister(CIO io, List<string> serviceList, List<MemoryReg> DiscretRegs, List<MemoryReg> CoilRegs, List<MemoryReg> InputRegs, List<MemoryReg> HoldRegs)
        {
            bool retval = false;
            short i;
            string module = io.module.ID;
            if (module.IndexOf("/") >= 0)
            {
                string[] values = module.Split('/');
                io.module.ID = values[0];
                Document.LoadModuleINI(io.module.ID, ref io);
                if (values[1] == "8Ch")
                    io.module.aiCh = 8;
                else if (values[1] == "16Ch")
                    io.module.aiCh = 16;
                else if (values[1] == "10Ch")
                    io.module.aiCh = 10;
                else if (values[1] == "20Ch")
                    io.module.aiCh = 20;
            }
            else
                Document.LoadModuleINI(io.module.ID, ref io);
            // This ID list is close to the scan-service list but not the same; for example, 7080D,
            // 7024L and 7028 appear only there. So an ID can be accepted by one method and
            // rejected by the other, and both lists need updating when a module is added.
            switch (io.module.ID)
            {
                case "87082":
                case "7080":
                case "87084":
                case "7084":
                case "87002":
                case "7002":
                case "tAD4P2C2":
                case "87013":
                case "87015":
                case "87015P":
                case "7015":
                case "7015P":
                case "87015T":
                case "87017":
                case "87017A5":
                case "87017D":
                case "87017E5":
                case "87017ML":
                case "87017R":
                case "87017RC":
                case "87017Z":
                case "87018":
                case "7018":
                case "7018R":
                case "7018BL":
                case "87018R":
                case "7018P":
                case "87018P":
                case "87019R":
                case "87019":
                case "87019P":
                case "7019R":
                case "87019Z":
                case "7019Z":
                case "87018Z":
                case "7018Z":
                case "7017":
                case "7017A5":
                case "7017C":
                case "7017F":
                case "7017FC":
                case "7017HL":
                case "7017R":
                case "7017RC":
                case "7017Z":
                case "tAD5":
                case "tAD8":
                case "tAD5C":
                case "tAD8C":
                case "tTH8":
                case "87005":
                case "7005":
                case "87016":
                case "7016":
                case "7016D":
                case "7016P":
                case "7016PD":
                case "7011":
                case "7011P":
                case "7011D":
                case "7011PD":
                case "7012":
                case "7012D":
                case "7012F":
                case "7012FD":
                case "7014":
                case "7014D":
                case "7013":
                case "7013D":
                case "7013P":
                case "7013PD":
                case "7033":
                case "7033D":
                case "7058":
                case "7058D":
                case "7059":
                case "7059D":
                case "87040":
                case "87046":
                case "87046W":
                case "87051":
                case "87052":
                case "87053":
                case "87053ML":
                case "87053A5":
                case "87053E5":
                case "87058":
                case "87059":
                case "7041":
                case "7041D":
                case "7051":
                case "7051D":
                case "7052":
                case "7052D":
                case "7053":
                case "7053D":
                case "87041":
                case "87037":
                case "87057P":
                case "87057":
                case "87061":
                case "87042":
                case "7043":
                case "7043D":
                case "7045":
                case "7045D":
                case "7042":
                case "7042D":
                case "7061":
                case "7061D":
                case "87064":
                case "87065":
                case "87066":
                case "87068":
                case "87069":
                case "7066":
                case "7066D":
                case "7067":
                case "7067D":
                case "87054":
                case "87055":
                case "87063":
                case "7055":
                case "7055D":
                case "7044":
                case "7044D":
                case "7050":
                case "7050A":
                case "7050AD":
                case "7050D":
                case "7065":
                case "7065A":
                case "7065AD":
                case "7065B":
                case "7065BD":
                case "7065D":
                case "7063":
                case "7063A":
                case "7063AD":
                case "7063B":
                case "7063BD":
                case "7063D":
                case "7060":
                case "7060D":
                case "2060":
                case "ZT-2060":
                case "tC8":
                case "tR5":
                case "tP3R3":
                case "tP8":
                case "tP4C4":
                case "tP4A4":
                case "tP2R2":
                case "tP2POR2":
                case "tP3POR3":
                case "7021":
                case "7022":
                case "7024":
                case "7024R":
                case "7021P":
                case "7021A":
                case "7026":
                case "87022":
                case "87024":
                case "87024C":
                case "87024D":
                case "87024U":
                case "87026":
                case "87026P":
                case "87028C":
                case "87028U":
                case "87028V":
                case "87028V2":
                case "tDA1P1R1":
                case "Z2026":
                case "ZT-2026":
                case "87211":
                    retval = true;

                    // Each AI channel is an input register entry with RegCount 2, named with a
                    // decimal index (AI 0, AI 1, ...).
                    if (io.module.aiCh > 0)
                    {
                        serviceList.Add("AI");
                        for (i = 0; i < io.module.aiCh; i++)
                        {
                            MemoryReg regObj = new MemoryReg("AI " + i.ToString());
                            regObj.regType = RegType.Input;
                            regObj.RegCount = 2;
                            InputRegs.Add(regObj);
                        }
                    }
                    if (io.module.diCh > 0)
                    {
                        serviceList.Add("DI");
                        ServiceCmd srvObj = new ServiceCmd();
                        CmdDebug p = new CmdDebug("READ_DI");
                        if (GetCmdByName(io, ref p) == true)
                        {
                            srvObj.readCmd = p.cmd;
                            srvObj.readRegCount = io.module.diCh;
                            srvObj.readRegDataSize = 1;
                            srvObj.readRegType = 1;
                        }
                        // Four group names follow DI, but the registers for all groups are made in
                        // one loop per channel, so CoilRegs interleaves them. For diCh 2 it
                        // receives DI High Latch 0, DI Low Latch 0, Clear DI Counter 0, DI High
                        // Latch 1, DI Low Latch 1 and Clear DI Counter 1.
                        serviceList.Add("DI High Latch");
                        serviceList.Add("DI Low Latch");
                        serviceList.Add("DI Counter");
                        serviceList.Add("Clear DI Counter");
                        for (i = 0; i < io.module.diCh; i++)
                        {
                            MemoryReg regObj = new MemoryReg("DI " + i.ToString());
                            regObj.regType = RegType.Discrete_Input;
                            regObj.RegCount = 1;
                            DiscretRegs.Add(regObj);

                            regObj = new MemoryReg("DI High Latch " + i.ToString());
                            regObj.regType = RegType.Coil;
                            regObj.RegCount = 1;
                            CoilRegs.Add(regObj);

                            regObj = new MemoryReg("DI Low Latch " + i.ToString());
                            regObj.regType = RegType.Coil;
                            regObj.RegCount = 1;
                            CoilRegs.Add(regObj);

                            // Each DI counter takes RegCount 2 in HoldRegs here, while
                            // LoadSupportIOScanService describes it as one Word register.
                            regObj = new MemoryReg("DI Counter " + i.ToString());
                            regObj.regType = RegType.Holding;
                            regObj.RegCount = 2;
                            HoldRegs.Add(regObj);
                            regObj = new MemoryReg("Clear DI Counter " + i.ToString());
                            regObj.regType = RegType.Coil;
                            regObj.RegCount = 1;
                            CoilRegs.Add(regObj);
                        }
                    }
                    // DO bit coils are appended to CoilRegs after all DI coils, and the
                    // clear-counter coils come after them.
                    if (io.module.doCh > 0)
                    {
                        serviceList.Add("DO Bit");
                        for (i = 0; i < io.module.doCh; i++)
                        {
                            MemoryReg regObj = new MemoryReg("DO Bit " + i.ToString());
                            regObj.regType = RegType.Coil;
                            regObj.RegCount = 1;
                            CoilRegs.Add(regObj);
                        }
                    }
                    // HoldRegs order is DI counters, then AO channels at RegCount 2 each, then
                    // counter/frequency channels at 4 each. A module with diCh 2, aoCh 2 and cfCh
                    // 1 gets RegCount totals 4 + 4 + 4 = 12.
                    if (io.module.aoCh > 0)
                    {
                        serviceList.Add("AO");
                        for (i = 0; i < io.module.aoCh; i++)
                        {
                            MemoryReg regObj = new MemoryReg("AO " + i.ToString());
                            regObj.regType = RegType.Holding;
                            regObj.RegCount = 2;
                            HoldRegs.Add(regObj);
                        }
                    }
                    if (io.module.cfCh > 0)
                    {
                        serviceList.Add("Counter/Frequency");
                        serviceList.Add("Clear Counter");
                        for (i = 0; i < io.module.cfCh; i++)
                        {
                            MemoryReg regObj = new MemoryReg("Counter/Frequency " + i.ToString());
                            regObj.regType = RegType.Holding;
                            regObj.RegCount = 4;
                            HoldRegs.Add(regObj);
                            regObj = new MemoryReg("Clear Counter " + i.ToString());
                            regObj.regType = RegType.Coil;
                            regObj.RegCount = 1;
                            CoilRegs.Add(regObj);
                        }
                    }
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Sets p.cmd to the module-name request in one of three forms. At address 0x1A these are
        /// $1AM when useProtocol is below 1, the byte text 1A 46 00 when it is 1, and :1A4600 for
        /// any other value. Masking with 0xff keeps the address at two hex digits in the last two
        /// forms.
        /// </summary>
        public static void GetModuleNameCmd(CIO io, ref CmdDebug p)
        {
            if (io.useProtocol < 1)
            {
                string outStr = "$" + String.Format("{0:X2}", io.netAddress) + "M";
                p.cmd = outStr;
            }
            else
            {
                if(io.useProtocol == 1) // DLL
                    p.cmd = String.Format("{0:X2} 46 00", (io.netAddress & 0xff)); // can't use "RP" , it return 0 ;
                else // OPS
                    p.cmd = String.Format(":{0:X2}4600", (io.netAddress & 0xff));
            }
        }
        
        // Firmware Ver Cmd
        public static short GetFirmwareCmd(CIO io, ref CmdDebug p)
        {
            // Uses the same three forms as the name request, with sub-code 20 instead of 00.
            // Address 1 gives $01F, 01 46 20 or :014620. It always returns NoError.
            if (io.useProtocol < 1)
            {
                string outStr = "$" + String.Format("{0:X2}", io.netAddress) + "F";
                p.cmd = outStr;
            }
            else
            {
                if(io.useProtocol == 1) // DLL
                    p.cmd = String.Format("{0:X2} 46 20", (io.netAddress & 0xff));
                else // OPS
                    p.cmd = String.Format(":{0:X2}4620", (io.netAddress & 0xff));
            }
            
            return (short)ErrorCode.NoError;
        }

        public static void GetINIPinCmd(CIO io, ref CmdDebug p)
        {
            string outStr = string.Empty;
            // Slot modules get an empty p.cmd. For a remote connection the address is fixed at 00,
            // because the format string has no placeholder and ignores netAddress; otherwise
            // address 5 gives $05I.
            if (io.module.moduleType == -1 )
            {
                if (io.isRemote)
                    outStr = string.Format("$00I", io.netAddress); // for ser2net
                else
                    outStr = string.Format("${0:X2}I", io.netAddress);
            }
            p.cmd = outStr;
        }

        public static void GetModuleProtocolCmd(CIO io, ref CmdDebug p)
        {
            string outStr = string.Empty;
            // Same rules as GetINIPinCmd with P in place of I. GetCmdByName reaches this only for
            // GET_MODULE_PROTOCOL, which is offered only under the ASCII protocol, so there is no
            // Modbus form.
            if (io.module.moduleType == -1)
            {
                if (io.isRemote)
                    outStr = string.Format("$00P", io.netAddress); // for ser2net
                else
                    outStr = string.Format("${0:X2}P", io.netAddress);
            }
            p.cmd = outStr;
        }

        public static void GetModuleConfigCmd(CIO io, ref CmdDebug p)
        {
            string outStr = string.Empty;
            // Always builds the ASCII form $xx2, such as $012 at address 1, whatever useProtocol
            // and moduleType hold.
            outStr = string.Format("${0:X2}2", io.netAddress);
            p.cmd = outStr;
        }

        public static void SetModuleConfigCmd(CIO io, ref CmdDebug p)
        {
            // For plain modules, p.cmd becomes the stored MODULE_CONFIG command from OffLineIO.
            // For slot modules, p.cmd keeps whatever it held.
            if (io.module.moduleType == -1)
            {
                p.cmd = OffLineIO.SearchOfflineCmd(io, "MODULE_CONFIG");
            }
        }

        public static void SetChannelStatusCmd(CIO io, ref CmdDebug p)
        {
            // The mask has one bit per AI channel starting at bit 0, so every channel is enabled.
            // aiCh 12 gives 0x0FFF and aiCh 8 gives 0xFF.
            uint setValue = 0;
            int ch = 0;
            for (ch = 0; ch < io.module.aiCh; ch++ )
                setValue |= ((uint)1 << ch);
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // The ASCII mask width follows the channel count. Up to 8 channels use 2 hex
                    // digits. 9 to 15 use 4, except the special 7018Z, which uses 3. Exactly 16
                    // uses 4, and more than 16 uses 6. For example, aiCh 20 gives "$0150FFFFF" at
                    // address 1.
                    if (io.module.aiCh > 8 && io.module.aiCh < 16)
                    {
                        if (io.module.ID == "7018Z" || io.module.ID == "87018Z")
                        {
                            if (io.module.specialVer == 1)
                            {
                                outStr = string.Format("${0:X2}5{1:X3}", io.netAddress, setValue);
                            }
                            else
                            {
                                outStr = string.Format("${0:X2}5{1:X4}", io.netAddress, setValue);
                            }
                        }
                        else
                        {
                            outStr = string.Format("${0:X2}5{1:X4}", io.netAddress, setValue);
                        }

                    }

                    else if (io.module.aiCh >= 16)
                    {
                        if (io.module.aiCh == 16)
                        {
                            outStr = string.Format("${0:X2}5{1:X4}", io.netAddress, setValue);
                        }
                        else {
                            outStr = string.Format("${0:X2}5{1:X6}", io.netAddress, setValue);
                        }            
                    }
                    else
                        outStr = string.Format("${0:X2}5{1:X2}", io.netAddress, setValue);
                }
                else
                {
                    // Slot modules put the slot number after S and use 4 hex digits above 8
                    // channels. Slot 2 with aiCh 8 gives $01S25FF at address 1.
                    if (io.module.aiCh > 8)
                        outStr = string.Format("${0:X2}S{1}5{2:X4}", io.netAddress, io.slotLocate, setValue); // Don't Use io.slotLocate + 1;
                    else
                        outStr = string.Format("${0:X2}S{1}5{2:X2}", io.netAddress, io.slotLocate, setValue);
                }
                p.cmd = outStr;
            }
            else
            {
                // The Modbus forms send the same mask as whole bytes after 46 26, high byte first.
                // aiCh 12 gives 01 46 26 0F FF at address 1, and aiCh 16 gives four bytes, 00 00
                // FF FF. Other protocol values give the same digits without spaces after a colon,
                // such as :0146260FFF.
                if(io.useProtocol == 1) // DLL
                {
                    if (io.module.aiCh > 8 && io.module.aiCh < 16)
                        p.cmd = String.Format("{0:X2}", io.netAddress) + " 46 26 " + String.Format("{0:X2} {1:X2}", (setValue >> 8) & 0xff, setValue & 0xff);
                    else if (io.module.aiCh >= 16)
                        p.cmd = String.Format("{0:X2}", io.netAddress) + " 46 26 " + String.Format("{0:X2} {1:X2} {2:X2} {3:X2}", 
                            (setValue >> 24) & 0xff, (setValue >> 16) & 0xff, (setValue >> 8) & 0xff, (setValue) & 0xff);
                    else
                        p.cmd = String.Format("{0:X2}", io.netAddress) + " 46 26 " + String.Format("{0:X2}", setValue & 0xff);
                }
                else // OPS
                {
                    if (io.module.aiCh > 8 && io.module.aiCh < 16)
                        p.cmd = String.Format(":{0:X2}", io.netAddress) + "4626" + String.Format("{0:X2}{1:X2}", (setValue >> 8) & 0xff, setValue & 0xff);
                    else if (io.module.aiCh >= 16)
                        p.cmd = String.Format(":{0:X2}", io.netAddress) + "4626" + String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", 
                            (setValue >> 24) & 0xff, (setValue >> 16) & 0xff, (setValue >> 8) & 0xff, (setValue) & 0xff);
                    else
                        p.cmd = String.Format(":{0:X2}", io.netAddress) + "4626" + String.Format("{0:X2}", setValue & 0xff);
                }
            }
        }

        public static void GetChannelStatusCmd(CIO io, ref CmdDebug p)
        {
            // 87016 asks for channel status with $xx3, while other plain modules use $xx6. Slot
            // modules add S and a one-digit slot. The Modbus forms use sub-code 25, such as 01 46
            // 25 at address 1.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    if (io.module.ID == "87016")
                        outStr = string.Format("${0:X2}3", io.netAddress);
                    else
                        outStr = string.Format("${0:X2}6", io.netAddress);
                }
                else // WISE module
                {
                    outStr = string.Format("${0:X2}S{1:X1}6", io.netAddress, io.slotLocate); // Don't Use io.slotLocate + 1;
                }

                p.cmd = outStr;
            }
            else
            {
                if(io.useProtocol == 1) // DLL
                    p.cmd = String.Format("{0:X2}", io.netAddress) + " 46 25";
                else // OPS
                    p.cmd = String.Format(":{0:X2}", io.netAddress) + "4625";
            }
        }

        public static void ReadAICmd(CIO io, ref CmdDebug p, short chIndex)
        {
            // The number of channel digits follows aiCh. From 3 to 16 channels one hex digit is
            // used (channel 10 gives #01A at address 1); above 16, two digits are used (channel 17
            // gives #0111). Modules with 2 or fewer channels send no channel, unless the ID
            // contains 87016, or is 7016, 7016P or tAD2 with a channel other than -1.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    if (io.module.aiCh <= 16 && io.module.aiCh > 2)
                        outStr = "#" + String.Format("{0:X2}", io.netAddress) + String.Format("{0:X1}", chIndex);
                    else if (io.module.aiCh > 16)
                        outStr = "#" + String.Format("{0:X2}", io.netAddress) + String.Format("{0:X2}", chIndex);
                    else /// Another ID 
                    {
                        if (io.module.ID.IndexOf("87016") >= 0)
                            outStr = "#" + String.Format("{0:X2}", io.netAddress) + String.Format("{0:X1}", chIndex);
                        else /// general 
                        {
                            if (io.module.ID == "7016" || io.module.ID == "7016P" || io.module.ID == "tAD2")
                            {
                                if (chIndex == -1)
                                    outStr = "#" + String.Format("{0:X2}", io.netAddress);
                                else
                                    outStr = "#" + String.Format("{0:X2}", io.netAddress) + String.Format("{0:X1}", chIndex);
                            }
                            else
                            {
                                outStr = "#" + String.Format("{0:X2}", io.netAddress); /// 1 Ch only 
                            }
                        }
                    }
                }
                p.cmd = outStr;
            }
            else
            {
                // chIndex -1, a single-channel module, reads the first register.
                ModUtil.toModReadRegistersCmd(io, ref p, 4, (ushort)Math.Max(chIndex, (short)0), 1);
            }
        }

        public static void ReadAI_ALLCmd(CIO io, ref CmdDebug p)
        {
            // Reads every channel: #01 at address 1, or #01S2 for slot 2. The Modbus form reads
            // aiCh input registers from 0 with function 4.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = "#" + String.Format("{0:X2}", io.netAddress);
                }
                else
                {
                    outStr = "#" + String.Format("{0:X2}S{1:X1}", io.netAddress, io.slotLocate); /// Don't Use io.slotLocate + 1;
                }
                p.cmd = outStr;
            }
            else
            {
                ModUtil.toModReadRegistersCmd(io, ref p, 4, 0, io.module.aiCh);
            }
        }


        public static void GetCJCTemperatureCmd(CIO io, ref CmdDebug p)
        {
            // Plain modules use $xx3, the same text GetChannelStatusCmd sends to 87016. Slot
            // modules add S and the slot. Under Modbus one input register at 128 is read.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                    outStr = string.Format("${0:X2}3", io.netAddress);// Not Use io.slotLocate + 1;
                else
                {
                    outStr = string.Format("${0:X2}S{1:X1}3", io.netAddress, io.slotLocate);
                }
                p.cmd = outStr;
            }
            else
            {
                ModUtil.toModReadRegistersCmd(io, ref p, 4, 128, 1);
            }
        }

        public static void Set16_ExcitationAOCmd(CIO io, ref CmdDebug p)
        {
            float output = 0;
            // Builds $xxS followed by the output with three decimals and an explicit sign. At
            // address 1, an output of 0 gives $01S+0.000; slot modules insert S and the slot
            // number first. Only useProtocol -1 and 0 build anything; GetCmdByName calls this only
            // when useProtocol is below 1.
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    string outStr = string.Empty;
                    if (io.module.moduleType == -1)
                    {
                        if (output >= 0)
                            outStr = string.Format("${0:X2}S+{1:F3}", io.netAddress, output);
                        else
                            outStr = string.Format("${0:X2}S{1:F3}", io.netAddress, output);
                    }
                    else
                    {
                        if (output >= 0)
                            outStr = string.Format("${0:X2}S{1}S+{2:F3}", io.netAddress, io.slotLocate, output);
                        else
                            outStr = string.Format("${0:X2}S{1}S{2:F3}", io.netAddress, io.slotLocate, output);
                    }
                    p.cmd = outStr;
                    break;
            }
        }

        public static void WriteDOCmd(CIO io, ref CmdDebug p) // Write All DO 
        {
            uint setValue = 0;
            short readbytes = 0;
            readbytes = DIOProtocol.toByte(io.module.doCh);
            // Modules that also have AI, AO or counter channels are handed to SetAI_DOOutputCmd
            // with channel -1. DO-only modules get the whole-port write built here.
            if (io.module.aiCh > 0 || io.module.aoCh > 0 || io.module.cfCh > 0)
            {
                SetAI_DOOutputCmd(io, ref p, -1);
            }
            else
            {
                if (io.useProtocol < 1)
                {
                    string outStr = string.Empty;
                    if (io.module.moduleType == -1)
                    {
                        // The hex width grows with doCh: up to 4 channels use one digit, up to 8
                        // two, up to 16 four, up to 24 six, and above that eight. With 12 channels
                        // and a value of 0, the result is @010000 at address 1.
                        if (io.module.doCh <= 4)
                            outStr = string.Format("@{0:X2}{1:X1}", io.netAddress, setValue);
                        else if (io.module.doCh > 4 && io.module.doCh <= 8)
                            outStr = string.Format("@{0:X2}{1:X2}", io.netAddress, setValue);
                        else if (io.module.doCh > 8 && io.module.doCh <= 16)
                            outStr = string.Format("@{0:X2}{1:X4}", io.netAddress, setValue);
                        else if (io.module.doCh > 16 && io.module.doCh <= 24)
                            outStr = string.Format("@{0:X2}{1:X6}", io.netAddress, setValue);
                        else
                            outStr = string.Format("@{0:X2}{1:X8}", io.netAddress, setValue);
                    }
                    else
                    {
                        // Slot modules insert S, the slot and 00. Up to 8 channels the command
                        // starts with # instead of @ and the value is masked to one byte.
                        if (io.module.doCh <= 8)
                            outStr = string.Format("#{0:X2}S{1}00{2:X2}", io.netAddress, io.slotLocate, setValue & 0xff);
                        else if (io.module.doCh > 8 && io.module.doCh <= 16)
                            outStr = string.Format("@{0:X2}S{1}00{2:X4}", io.netAddress, io.slotLocate, setValue & 0xffff);
                        else
                            outStr = string.Format("@{0:X2}S{1}00{2:X8}", io.netAddress, io.slotLocate, setValue);
                    }
                    p.cmd = outStr;
                }
                else
                {
                    // The Modbus form writes doCh coils from address 0, using a buffer whose
                    // length comes from DIOProtocol.toByte(doCh).
                    byte[] buffData = new byte[readbytes];
                    ModUtil.toModWriteCoilsCmd(io, ref p, 0, io.module.doCh, readbytes, buffData);
                }
            }
        }
        public static void WriteDOBitCmd(CIO io, ref CmdDebug p, int chIndex) // Write 1 DO Data 
        {
            int setValue = 1;
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // Channels are grouped eight per letter, A to D, and each channel is counted
                    // from the start of its group. At address 1, channel 10 gives #01B201 (group
                    // B, bit 2, value 01). From 32 up, the SC form carries the full channel in
                    // three hex digits, so channel 40 gives #01SC0281.
                    if (chIndex < 8)
                        outStr = string.Format("#{0:X2}A{1:X1}{2:X2}", io.netAddress, chIndex, setValue);
                    else if (chIndex >= 8 && chIndex < 16)
                        outStr = string.Format("#{0:X2}B{1:X1}{2:X2}", io.netAddress, chIndex - 8, setValue);
                    else if (chIndex >= 16 && chIndex < 24)
                        outStr = string.Format("#{0:X2}C{1:X1}{2:X2}", io.netAddress, chIndex - 16, setValue);
                    else if (chIndex >= 24 && chIndex < 32)
                        outStr = string.Format("#{0:X2}D{1:X1}{2:X2}", io.netAddress, chIndex - 24, setValue);
                    else if (chIndex >= 32)
                        outStr = string.Format("#{0:X2}SC{1:X3}{2:X1}", io.netAddress, chIndex, setValue);
                }
                else
                {
                    // Slot modules choose the form from the total of DI and DO channels. Up to 16
                    // they use #xxSs1c0v, so slot 1 and channel 3 give #01S11301; from 17 to 32
                    // they use @xxSsSCcc0v.
                    if((io.module.diCh + io.module.doCh) <= 16)
                        outStr = string.Format("#{0:X2}S{1:X1}1{2:X1}0{3:X1}", io.netAddress, io.slotLocate, chIndex, setValue);
                    else if ((io.module.diCh + io.module.doCh) > 16 && (io.module.diCh + io.module.doCh) <= 32)
                        outStr = string.Format("@{0:X2}S{1:X1}SC{2:X2}0{3:X1}", io.netAddress, io.slotLocate, chIndex, setValue);
                }
                p.cmd = outStr;
            }
            else
            {
                if (setValue == 1)
                    ModUtil.toModWriteSingleCoilCmd(io, ref p, (ushort)chIndex, true);
                else
                    ModUtil.toModWriteSingleCoilCmd(io, ref p, (ushort)chIndex, false);
            }
        }
        public static void SetAI_DOOutputCmd(CIO io, ref CmdDebug p, int ch)
        {
            short setValue = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    // The ASCII form sets the whole DO port with @xxDO and a two-digit hex value,
                    // such as @01DO00 at address 1. Only plain modules get it.
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            outStr = string.Format("@{0:X2}DO{1:X2}", io.netAddress, setValue);
                        }
                        else
                        {
                            outStr = string.Format("@{0:X2}S{1}DO{2:X2}", io.netAddress, io.slotLocate, setValue);
                        }
                        p.cmd = outStr;
                    }
                    break;
                // The coil address comes from ModTable.GetModbus, which receives p after cmdType
                // is set to 2. When no entry is found, the miss is logged and p.cmd stays as it
                // was. A useProtocol value such as 2 matches no case and builds nothing.
                case 1: // Modbus
                case 3: // Modbus
                    ushort coiltype = 3;
                    ushort regAddr = 0;
                    string name = string.Empty;
                    p.cmdType = 2;
                    if (ModTable.GetModbus(io, p, ref coiltype, ref regAddr, ref name))
                    {
                        ModUtil.toModWriteSingleCoilCmd(io, ref p, regAddr, true);
                    }
                    else
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                   
                    break;
            }
        }

        public static void ReadDOCmd(CIO io, ref CmdDebug p)
        {
            // WDT03 reads its outputs with $xx6, other plain modules use @xx, and slot modules use
            // $xxS{slot}6. Modbus reads doCh coils from address 0 with function 1.
            if (io.useProtocol < 1)
            {

                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    if (io.module.ID == "WDT03")
                        outStr = string.Format("${0:X2}6", io.netAddress);
                    else
                        outStr = string.Format("@{0:X2}", io.netAddress);
                }
                else
                {
                    outStr = string.Format("${0:X2}S{1}6", io.netAddress, io.slotLocate); // Don't Use io.slotLocate + 1;
                }
                p.cmd = outStr;
            }
            else
            {
                ModUtil.toModReadCoilsCmd(io, ref p, 1, 0, io.module.doCh);
            }
        }


        // Read 1 DI only 
        public static void ReadDICmd(CIO io, ref CmdDebug p)
        {
            // WDT03 shares the $xx6 form with ReadDOCmd, IDs containing 026 use @xxDI, and the
            // rest use @xx.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    if (io.module.ID == "WDT03")
                        outStr = string.Format("${0:X2}6", io.netAddress);
                    else if (io.module.ID == "87026P" || io.module.ID.IndexOf("026") >= 0) // 26 and 26P Return Value is 1/ 0 little endian, not 0/ 1
                        outStr = string.Format("@{0:X2}DI", io.netAddress);
                    else
                        outStr = string.Format("@{0:X2}", io.netAddress);
                }
                else
                {
                    outStr = string.Format("${0:X2}S{1}6", io.netAddress, io.slotLocate); // Don't Use io.slotLocate + 1;
                }
                p.cmd = outStr;
            }
            else
            {
                // Under Modbus, IDs containing a lowercase t, and 7024R, read diCh inputs starting
                // at address 32; all others start at 0.
                if (io.module.ID.IndexOf("t") >= 0 || io.module.ID == "7024R") //  other format
                {
                    ModUtil.toModReadCoilsCmd(io, ref p, 2, 32, io.module.diCh);
                }
                else
                {
                    ModUtil.toModReadCoilsCmd(io, ref p, 2, 0, io.module.diCh);
                }
            }
        }

        public static void ReadDICntCmd(CIO io, ref CmdDebug p, int chIndex)
        {
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // With 16 or fewer DI and some AI, the listed IDs read one counter with
                    // @xxRECc, and other such modules use @xxRE with no channel. DI-only modules
                    // use #xxc. Above 16 DI the channel takes two hex digits, so channel 18 gives
                    // #0112 at address 1.
                    if (io.module.diCh <= 16)
                    {
                        if (io.module.aiCh > 0)
                        {
                            if (io.module.ID == "87016" || io.module.ID == "87026P" || io.module.ID.IndexOf("026") >= 0 || io.module.ID.IndexOf("002") >= 0 || io.module.ID == "tAD4P2C2")
                                outStr = string.Format("@{0:X2}REC{1:X1}", io.netAddress, chIndex);
                            else
                                outStr = string.Format("@{0:X2}RE", io.netAddress);
                        }
                        else
                            outStr = string.Format("#{0:X2}{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                        outStr = string.Format("#{0:X2}{1:X2}", io.netAddress, chIndex);
                    }
                }
                else// For I-8000 
                {
                    // Slot modules use #xxSsCc, with two channel digits above 16 DI.
                    if (io.module.diCh <= 16)
                    {
                        outStr = string.Format("#{0:X2}S{1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                    }
                    else
                    {
                        outStr = string.Format("#{0:X2}S{1}C{2:X2}", io.netAddress, io.slotLocate, chIndex);
                    }
                }
                p.cmd = outStr;
            }
            else
            {
                ushort cType = 3;
                ushort regAddress = 0;
                string Name = string.Empty;
                // cmdType is set to -1 before ModTable.GetModbus looks up p. On a hit, one
                // register is read with function 3 at the returned address; otherwise the miss is
                // logged and p.cmd is left unchanged.
                p.cmdType = -1;
                if (ModTable.GetModbus(io, p, ref cType, ref regAddress, ref Name))
                {
                    ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, 1);
                }
                else
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                }
            }
        }

        public static void ClearDICntCmd(CIO io, ref CmdDebug p, int chIndex)
        {
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // Mirrors ReadDICntCmd with clear forms: @xxCECc, @xxCE, or $xxCc (two channel
                    // digits above 16 DI). Channel 3 on a DI-only module gives $01C3 at address 1.
                    if (io.module.diCh <= 16)
                    {
                        if (io.module.aiCh > 0)
                        {
                            if (io.module.ID == "87026P" || io.module.ID == "87016" || io.module.ID.IndexOf("026") >= 0 || io.module.ID.IndexOf("002") >= 0 || io.module.ID == "tAD4P2C2")
                            {
                                outStr = string.Format("@{0:X2}CEC{1:X1}", io.netAddress, chIndex);
                            }
                            else
                            {
                                outStr = string.Format("@{0:X2}CE", io.netAddress);
                            }
                        }
                        else
                            outStr = string.Format("${0:X2}C{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                        outStr = string.Format("${0:X2}C{1:X2}", io.netAddress, chIndex);
                    }
                }
                else // For WISE Device
                {
                    if (io.module.diCh <= 16)
                    {
                        outStr = string.Format("${0:X2}S{1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                    }
                    else
                    {
                        outStr = string.Format("${0:X2}S{1}C{2:X2}", io.netAddress, io.slotLocate, chIndex);
                    }
                }

                p.cmd = outStr;
            }
            else
            {
                // cmdType 20 is set before the lookup, and the coil that is found is switched on
                // with a single-coil write.
                ushort cType = 5;
                ushort regAddress = 0;
                string Name = string.Empty;
                p.cmdType = 20;
                if (ModTable.GetModbus(io, p, ref cType, ref regAddress, ref Name))
                {
                    ModUtil.toModWriteSingleCoilCmd(io, ref p, regAddress, true);
                }
                else
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                }
            }
        }

        public static void ReadDILatchCmd(CIO io, ref CmdDebug p, int HiLo)
        {
            ushort addr = 0;
            // HiLo goes into the ASCII text unchanged, so 1 gives $01L1 and 0 gives $01L0 at
            // address 1; slot modules add S and the slot. Under Modbus, diCh coils are read with
            // function 1, starting at 96 for low and 64 for high.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = string.Format("${0:X2}L{1}", io.netAddress, HiLo);
                }
                else
                {
                    outStr = string.Format("${0:X2}S{1}L{2}", io.netAddress, io.slotLocate, HiLo);
                }
                p.cmd = outStr;
            }
            else
            {
                if (HiLo == 0) // L_Cmd  (Low) 
                {
                    addr = 96;
                }
                else // H_Cmd
                {
                    addr = 64;
                }
                ModUtil.toModReadCoilsCmd(io, ref p, 1, addr, io.module.diCh);
            }

        }

        public static void ClearDILatch(CIO io, ref CmdDebug p)
        {
            ushort addr = 0;
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = string.Format("${0:X2}C", io.netAddress);
                }
                else
                {
                    outStr = string.Format("${0:X2}S{1}C", io.netAddress, io.slotLocate);
                }
                p.cmd = outStr;
            }
            else
            {
                // 7065 and modules with AI or AO channels use coil 263 (256 + 4 + 3); others use
                // coil 256. Either way, the coil is switched on by a single-coil write. The preset
                // text spells the same request: 01 07 is 263 in hex, and FF 00 is the Modbus value
                // that turns a coil on.
                if (io.module.ID == "7065" || io.module.aiCh > 0 || io.module.aoCh > 0)
                {
                    addr = 256 + 4 + 3;
                    p.cmd = String.Format("{0:X2}", io.netAddress) + " 05 01 07 FF 00";
                }
                else
                {
                    addr = 256;
                }
                ModUtil.toModWriteSingleCoilCmd(io, ref p, addr, true);
            }
        }
        // Write One Channel
        public static void Write_AOCmd(CIO io, ref CmdDebug p, short chIndex)
        {
            // unit chooses the text form below: 0 formats value as 00.000, 1 formats it as 000.00,
            // and 2 writes setVal in hex. A non-negative value always gets a leading +, and a
            // negative one a -, so -1.5 would give -01.500.
            float value = 0;
            short setVal = 0;
            string wVal = string.Empty;
            short unit = 0;
            #region 0 ~20mA, kind = 0
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // IDs starting with X send #, the address, a one-digit channel and the value.
                    // Channel 1 at address 1 with 0 gives #011+00.000. The ID must not be empty,
                    // or Substring throws.
                    if (io.module.ID.Substring(0, 1) == "X") // X Module , only for 8024x
                    {
                        if (value >= 0)
                        {
                            wVal = string.Format("+{0:00.000}", value);
                        }
                        else
                        {
                            wVal = string.Format("{0:00.000}", value);
                        }
                        outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                    }
                    else if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        // IDs containing 7016 have one output and no channel digit: $xx7 followed
                        // by the value, such as $017+00.000 at address 1.
                        if (value >= 0)
                        {
                            wVal = string.Format("+{0:00.000}", value);
                        }
                        else
                        {
                            wVal = string.Format("{0:00.000}", value);
                        }
                        outStr = string.Format("${0:X2}7{1}", io.netAddress, wVal);
                    }
                    else
                    {
                        // Other plain modules branch on aoCh. Each result starts with #, the
                        // address and a channel digit, except on one-channel modules.
                        switch (io.module.aoCh)
                        {
                            case 4:
                                if (io.module.ID == "Z2024")
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            if (value >= 0)
                                            {
                                                wVal = string.Format("+{0:00.000}", value);
                                            }
                                            else
                                            {
                                                wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                            }
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            break;
                                        case 2:
                                            wVal = string.Format("{0:X4}", setVal);
                                            break;
                                    }
                                    outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                }
                                else if (io.module.ID.IndexOf("7024C") >= 0 || (io.module.ID.IndexOf("7024U") >= 0))
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:00.000}", value);
                                            else
                                                wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            break;
                                        case 2:
                                            outStr = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, setVal & 0xffff);
                                            break;
                                    }
                                }
                                else
                                {
                                    if (value >= 0)
                                    {
                                        wVal = string.Format("+{0:00.000}", value);
                                    }
                                    else
                                    {
                                        wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                    }
                                    outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                }
                                break;
                            case 2:
                            case 8:
                                switch (unit)
                                {
                                    case 0:
                                        // 7028C always prefixes a plus. IDs containing 22, and
                                        // 87026, send the value without a sign. Other 2- and
                                        // 8-channel modules use + or -.
                                        if (io.module.ID.IndexOf("7028C") >= 0)
                                        {
                                            wVal = string.Format("+{0:00.000}", value);
                                            outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                        }
                                        else
                                        {
                                            if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87026") // 22 System's AO , unipolar , others are bipolar!! 
                                            {
                                                wVal = string.Format("{0:00.000}", value);
                                                outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            }
                                            else
                                            {
                                                if (value >= 0)
                                                    wVal = string.Format("+{0:00.000}", value);
                                                else
                                                    wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                                outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            }

                                        }
                                        break;
                                    case 1:
                                        if (value >= 0)
                                            wVal = string.Format("+{0:000.00}", value);
                                        else
                                            wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                        outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                        break;
                                    case 2:
                                        // Hex output is 12 bits in three digits (setVal & 0xfff)
                                        // for IDs containing 22 and for 87028C, and 16 bits in
                                        // four digits for the rest. setVal 0x0ABC on channel 0 at
                                        // address 1 would give #010ABC.
                                        if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87028C")
                                            outStr = string.Format("#{0:X2}{1:X1}{2:X3}", io.netAddress, chIndex, setVal & 0xfff);
                                        else
                                            outStr = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, setVal & 0xffff);
                                        break;
                                }
                                break;
                            case 1: // 7021 Series 
                                // One-channel 7021 modules omit the channel: #01 followed by the
                                // value, such as #0100.000 for unit 0 at address 1. LC221 and
                                // tDA1P1R1 fix the channel digit at 0.
                                if (io.module.ID.IndexOf("7021") >= 0)
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            wVal = string.Format("{0:00.000}", value);
                                            outStr = string.Format("#{0:X2}{1}", io.netAddress, wVal);
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}{1}", io.netAddress, wVal);
                                            break;
                                        case 2:
                                            outStr = string.Format("#{0:X2}{1:X3}", io.netAddress, setVal & 0xfff);
                                            break;
                                    }
                                }
                                else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:00.000}", value);
                                            else
                                                wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}0{1}", io.netAddress, wVal);
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}0{1}", io.netAddress, wVal);
                                            break;
                                        case 2:
                                            outStr = string.Format("#{0:X2}0{1:X4}", io.netAddress, setVal & 0xffff);
                                            break;
                                    }
                                }
                                break;
                            case 3:
                                break;
                        }
                    }
                }
                else
                {
                    // Slot modules use #xxSsCc followed by a signed value with two decimals. Slot
                    // 1, channel 2 and 0 give #01S1C2+000.00.
                    if (value >= 0)
                    {
                        wVal = string.Format("+{0:000.00}", value);
                    }
                    else
                    {
                        wVal = string.Format("-{0:000.00}", Math.Abs(value));
                    }
                    outStr = string.Format("#{0:X2}S{1:X1}C{2:X1}{3}", io.netAddress, io.slotLocate, chIndex, wVal);
                }// Write Cmd
                p.cmd = outStr;
            }
            else
            {
                // Modbus writes one register: 32 for IDs containing 7016, otherwise the channel
                // with -1 clamped to 0. The value is multiplied by 1000 and truncated to a short,
                // so 2.5 becomes 2500 and 1.2345 becomes 1234.
                ushort regAddress = 0;
                if (io.module.ID.IndexOf("7016") >= 0)
                {
                    regAddress = 32;
                }
                else
                {
                    regAddress = (ushort)Math.Max(chIndex, (short)0);
                }
                ModUtil.toModWriteInt(io, ref p, regAddress, (short)(value * 1000));
            }
            #endregion
        }

        public static void Write_AOHexCmd(CIO io, ref CmdDebug p, short chIndex)
        {
            // The ASCII branch builds the same text as Write_AOCmd; only the Modbus write differs.
            float value = 0;
            short setVal = 0;
            string wVal = string.Empty;
            short unit = 0;
            #region Use HEX Num , kind = 2
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    if (io.module.ID.Substring(0, 1) == "X") // X Module , only for 8024x
                    {
                        if (value >= 0)
                        {
                            wVal = string.Format("+{0:00.000}", value);
                        }
                        else
                        {
                            wVal = string.Format("{0:00.000}", value);
                        }
                        outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                    }
                    else if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        if (value >= 0)
                        {
                            wVal = string.Format("+{0:00.000}", value);
                        }
                        else
                        {
                            wVal = string.Format("{0:00.000}", value);
                        }
                        outStr = string.Format("${0:X2}7{1}", io.netAddress, wVal);
                    }
                    else
                    {
                        switch (io.module.aoCh)
                        {
                            case 4:
                                if (io.module.ID == "Z2024")
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            if (value >= 0)
                                            {
                                                wVal = string.Format("+{0:00.000}", value);
                                            }
                                            else
                                            {
                                                wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                            }
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            break;
                                        case 2:
                                            wVal = string.Format("{0:X4}", setVal);
                                            break;
                                    }
                                    outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                }
                                else if (io.module.ID.IndexOf("7024C") >= 0 || (io.module.ID.IndexOf("7024U") >= 0))
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:00.000}", value);
                                            else
                                                wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            break;
                                        case 2:
                                            outStr = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, setVal & 0xffff);
                                            break;
                                    }
                                }
                                else
                                {
                                    if (value >= 0)
                                    {
                                        wVal = string.Format("+{0:00.000}", value);
                                    }
                                    else
                                    {
                                        wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                    }
                                    outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                }
                                break;
                            case 2:
                            case 8:
                                switch (unit)
                                {
                                    case 0:
                                        if (io.module.ID.IndexOf("7028C") >= 0)
                                        {
                                            wVal = string.Format("+{0:00.000}", value);
                                            outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                        }
                                        else
                                        {
                                            if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87026") // 22 System's AO , unipolar , others are bipolar!! 
                                            {
                                                wVal = string.Format("{0:00.000}", value);
                                                outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            }
                                            else
                                            {
                                                if (value >= 0)
                                                    wVal = string.Format("+{0:00.000}", value);
                                                else
                                                    wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                                outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                            }

                                        }
                                        break;
                                    case 1:
                                        if (value >= 0)
                                            wVal = string.Format("+{0:000.00}", value);
                                        else
                                            wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                        outStr = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, wVal);
                                        break;
                                    case 2:
                                        if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87028C")
                                            outStr = string.Format("#{0:X2}{1:X1}{2:X3}", io.netAddress, chIndex, setVal & 0xfff);
                                        else
                                            outStr = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, setVal & 0xffff);
                                        break;
                                }
                                break;
                            case 1: // 7021 Series 
                                if (io.module.ID.IndexOf("7021") >= 0)
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            wVal = string.Format("{0:00.000}", value);
                                            outStr = string.Format("#{0:X2}{1}", io.netAddress, wVal);
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}{1}", io.netAddress, wVal);
                                            break;
                                        case 2:
                                            outStr = string.Format("#{0:X2}{1:X3}", io.netAddress, setVal & 0xfff);
                                            break;
                                    }
                                }
                                else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                                {
                                    switch (unit)
                                    {
                                        case 0:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:00.000}", value);
                                            else
                                                wVal = string.Format("-{0:00.000}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}0{1}", io.netAddress, wVal);
                                            break;
                                        case 1:
                                            if (value >= 0)
                                                wVal = string.Format("+{0:000.00}", value);
                                            else
                                                wVal = string.Format("-{0:000.00}", Math.Abs(value));
                                            outStr = string.Format("#{0:X2}0{1}", io.netAddress, wVal);
                                            break;
                                        case 2:
                                            outStr = string.Format("#{0:X2}0{1:X4}", io.netAddress, setVal & 0xffff);
                                            break;
                                    }
                                }
                                break;
                            case 3:
                                break;
                        }
                    }
                }
                else
                {
                    if (value >= 0)
                    {
                        wVal = string.Format("+{0:000.00}", value);
                    }
                    else
                    {
                        wVal = string.Format("-{0:000.00}", Math.Abs(value));
                    }
                    outStr = string.Format("#{0:X2}S{1:X1}C{2:X1}{3}", io.netAddress, io.slotLocate , chIndex, wVal);
                }// Write Cmd
                p.cmd = outStr;
            }
            else
            {
                // Modbus writes setVal without scaling, at register 32 for IDs containing 7016 and
                // otherwise at chIndex cast directly to ushort.
                ushort regAddress = 0;
                if (io.module.ID.IndexOf("7016") >= 0)
                {
                    regAddress = 32;
                }
                else
                {
                    regAddress = (ushort)chIndex;
                }
                ModUtil.toModWriteInt(io, ref p, regAddress, setVal);
            }
            #endregion
            
        }

        public static void Write_AOHexCmdALL(CIO io, ref CmdDebug p)
        {
            if (io.useProtocol < 1)
            {
            }
            else
            {
                // Modbus writes aoCh consecutive registers starting at 0 in a single request, with
                // every element of buffData holding the same value.
                ushort regAddress = 0;
                short[] buffData = new short[io.module.aoCh];
                regAddress = 0;
                for (int i = 0; i < io.module.aoCh; i++) buffData[i] = 0x1234;
                ModUtil.toModWriteInts(io, ref p, regAddress, io.module.aoCh, buffData);
            }
        }

        public static void Read_AOCmd(CIO io, ref CmdDebug p, short chIndex)
        {
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType < 0)
                {
                    // Plain modules with AI channels read their output with $xx6, except 87026P,
                    // Z2026, ZT-2026 and IDs starting with X. Those, and modules without AI, use
                    // $xx8; LC221 and tDA1P1R1 use $xx80, and modules with several outputs use
                    // $xx8 plus a channel digit.
                    if (io.module.aiCh > 0 && io.module.ID != "87026P" && io.module.ID != "Z2026" && io.module.ID != "ZT-2026" && io.module.ID.Substring(0, 1) != "X")
                    {
                        outStr = string.Format("${0:X2}6", io.netAddress);
                    }
                    else
                    {
                        if (io.module.aoCh == 1)
                        {
                            if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                                outStr = string.Format("${0:X2}80", io.netAddress);
                            else
                                outStr = string.Format("${0:X2}8", io.netAddress);
                        }
                        else
                        {
                            outStr = string.Format("${0:X2}8{1:X1}", io.netAddress, chIndex);
                        }
                    }
                }
                else // For WISE Device
                {
                    // Slot modules use $xxSsCc6, so slot 1 and channel 2 give $01S1C26 at address
                    // 1.
                    outStr = string.Format("${0:X2}S{1:X1}C{2:X1}6", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = outStr;
            }
            else
            {
                // Modbus reads one holding register: 32 on modules with AI channels, otherwise 64
                // plus the channel with -1 clamped to 0, so channel 2 reads 66.
                ushort regAddress = 0;
                if (io.module.aiCh > 0)
                {
                    regAddress = 32;
                }
                else
                {
                    regAddress = (ushort)(64 + Math.Max(chIndex, (short)0));
                }
                ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, 1);
            }
        }

        public static void Read_LastAOCmd(CIO io, ref CmdDebug p, short chIndex) // may Read DO , not AO 
        {
            // Plain modules use $xx6, adding a channel digit when aoCh is above 1 ($0161 for
            // channel 1); LC221 and tDA1P1R1 use $xx80. Modbus reads one holding register at the
            // channel index.
            p.cmdType = -1;
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType < 0)
                {
                    if (io.module.aoCh == 1)
                    {
                        if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                            outStr = string.Format("${0:X2}80", io.netAddress);
                        else
                            outStr = string.Format("${0:X2}6", io.netAddress);
                    }
                    else
                    {
                        outStr = string.Format("${0:X2}6{1:X1}", io.netAddress, chIndex);
                    }
                }
                p.cmd = outStr;
            }
            else
            {
                ushort regAddress = (ushort)chIndex;
                ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, 1);
            }
        }

        public static void Read_AOCmdALL(CIO io, ref CmdDebug p) // may Read DO , not AO 
        {
            if (io.useProtocol < 1)
            {
            }
            else
            {
                // Reads aoCh holding registers starting at 32 on AI modules or at 64 otherwise.
                // These are the same bases Read_AOCmd uses for single channels.
                ushort regAddress = 0;
                if (io.module.aiCh > 0)
                {
                    regAddress = 32;
                }
                else
                {
                    regAddress = 64;
                }
                ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, io.module.aoCh);
            }
        }

        public static void Read_LastAOCmdALL(CIO io, ref CmdDebug p) // may Read DO , not AO 
        {
            p.cmdType = -1;
            if (io.useProtocol < 1)
            {
            }
            else
            {
                // Reads aoCh holding registers starting at 0, the base Read_LastAOCmd uses for
                // single channels.
                ushort regAddress = 0;
                ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, io.module.aoCh);
            }
        }
        #region WDT M-8113
        /// <summary>
        /// The watchdog requests use ~ commands: ~xx2 here, ~xx0 for status and ~xx1 for reset, so
        /// address 1 gives ~012.
        /// </summary>
        public static void GetWDTTimer(CIO io, ref CmdDebug p)
        {
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                outStr = string.Format("~{0:X2}2", io.netAddress);
                p.cmd = outStr;
            }
            else
            {
            }            
        }
        public static void ModGetWDTTimer(CIO io, ref CmdDebug p)
        {
            // Builds a Modbus read of one holding register at 488 whatever useProtocol holds.
            ushort regAddress = 488;
            ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, 1);            
        }
        public static void ModGetWDTEnableStatus(CIO io, ref CmdDebug p)
        {
            // Reads one coil at 260 with function 1, whatever useProtocol holds.
            ushort regAddress = 260;
            ModUtil.toModReadCoilsCmd(io, ref p, 1, regAddress, 1);            
        }

        public static void GetWDTStatus(CIO io, ref CmdDebug p, ref bool wdtStatus)  // return #01001A for Reset else 1 for Set
        {
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                outStr = string.Format("~{0:X2}0", io.netAddress);
                p.cmd = outStr;
            }
            else
            {
                // Modbus reads coil 269, the same coil ResetWDT switches on.
                ushort coil_addr = 269;
                ModUtil.toModReadCoilsCmd(io, ref p, 1, coil_addr, 1);
            }
        }

        public static void ResetWDT(CIO io, ref CmdDebug p)
        {
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                outStr = string.Format("~{0:X2}1", io.netAddress);
                p.cmd = outStr;
            }
            else
            {
                ushort coil_addr = 269;
                ModUtil.toModWriteSingleCoilCmd(io, ref p, coil_addr, true); 
            }
        }

        public static void HostOK(CIO io, ref CmdDebug p)
        {
            // ~** carries no module address. The format string has no placeholder, so netAddress
            // is ignored, and no Modbus form is built.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                outStr = string.Format("~**", io.netAddress);
                p.cmd = outStr;
            }
        }
        #endregion


        // M-VPWM
        public static void SetPWMDuty(CIO io, ref CmdDebug p , short chIndex)
        {
            // Duty goes out as ASCII $xxCcD with one decimal, so channel 1 and 50 give $01C1D50.0.
            // Under Modbus it is sent in tenths to register 524 plus the channel, so 50 becomes
            // 500 in register 525 for channel 1.
            float output = 50;

            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            outStr = string.Format("${0:X2}C{1:X1}D{2:00.0}", io.netAddress, chIndex, output);
                        }
                        p.cmd = outStr;
                    }
                    break;
                case 1:// Modbus
                case 3:
                    ushort regAddress = (ushort)(0x20c + chIndex); // 524
                    ModUtil.toModWriteInt(io, ref p, regAddress, (short)(int)(output * 10));
                    break;
            }
        }

        public static void GetPWMDuty(CIO io, ref CmdDebug p, short chIndex)
        {
            // Reads back the register SetPWMDuty writes, 0x20C plus the channel, or asks for
            // $xxCcD in ASCII.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = string.Format("${0:X2}C{1:X1}D", io.netAddress, chIndex);
                }
                p.cmd = outStr;
            }
            else // Modbus
            {
                ushort regAddress = (ushort)(0x20c + chIndex); // 524
                ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, 1);
            }
        }

        public static void SetPWMFrequency(CIO io, ref CmdDebug p, short chIndex)
        {
            // Frequency uses six decimal digits in ASCII, so 1000 on channel 0 gives $01C0F001000.
            // Under Modbus a 32-bit write starts at 736 + 2 × channel, so channel 2 uses register
            // 740 and the one after it.
            uint output = 1000;
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            outStr = string.Format("${0:X2}C{1:X1}F{2:000000}", io.netAddress, chIndex, output);
                        }
                        p.cmd = outStr;
                    }
                    break;
                case 1: // Modbus
                case 3:
                    ushort regAddress = (ushort)(0x2e0 + chIndex * 2); // 736 + 2 * CH
                    ModUtil.toModWriteLong(io, ref p, regAddress, output);
                    break;
            }
        }

        public static void GetPWMFrequency(CIO io, ref CmdDebug p, short chIndex)
        {
            // Reads the same two registers SetPWMFrequency writes, starting at 736 + 2 × channel.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = string.Format("${0:X2}C{1:X1}F", io.netAddress, chIndex);
                }
                p.cmd = outStr;
            }
            else // Modbus
            {
                ushort regAddress = (ushort)(0x2e0 + chIndex * 2); // 736 + 2 * CH
                ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, 2);
            }
        }

        public static void SetPWMPulseCount(CIO io, ref CmdDebug p, short chIndex)
        {
            // Pulse count uses four hex digits in ASCII, so 0 on channel 2 gives $01C2P0000. Under
            // Modbus it goes to register 800 plus the channel.
            int output = 0; 
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            outStr = string.Format("${0:X2}C{1:X1}P{2:X4}", io.netAddress, chIndex, output);
                        }
                        p.cmd = outStr;
                    }
                    break;
                case 1: // Modbus
                case 3:
                    ushort regAddress = (ushort)(0x320 + chIndex); // 800 + CH
                    ModUtil.toModWriteInt(io, ref p, regAddress, (short)output);
                    break;
            }
        }

        public static void GetPWMPulseCount(CIO io, ref CmdDebug p, short chIndex)
        {
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = string.Format("${0:X2}C{1:X1}P", io.netAddress, chIndex);
                }
                p.cmd = outStr;
            }
            else // Modbus
            {
                ushort regAddress = (ushort)(0x320 + chIndex); // 800 + CH
                ModUtil.toModReadRegistersCmd(io, ref p, 3, regAddress, 1);
            }
        }

        public static void SetPWMStart(CIO io, ref CmdDebug p, short enStatus)
        {
            // ASCII sends enStatus as a two-digit hex port value, so 3 gives @01DO03. Under
            // Modbus, pwmCh coils from 0 are written from a single byte holding enStatus cast to
            // byte, so enStatus 3 gives the byte 0x03.
            byte[] buffPut;
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            outStr = string.Format("@{0:X2}DO{1:X2}", io.netAddress, enStatus);
                        }
                        p.cmd = outStr;
                    }
                    break;
                case 1: // Modbus
                case 3:
                    ushort regAddress = 0;
                    short cNum = 1;
                    buffPut = new byte[1];
                    buffPut[0] = (byte)enStatus; // 1
                    ModUtil.toModWriteCoilsCmd(io, ref p, regAddress, io.module.pwmCh, cNum, buffPut);
                    break;
            }
        }

        public static void SyncPWMStart(CIO io, ref CmdDebug p)
        {
            // Starts all channels together: $01Y1 in ASCII at address 1, or coil 289 switched on
            // under Modbus.
            short enStatus = 1;
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            outStr = string.Format("${0:X2}Y{1:X1}", io.netAddress, enStatus);
                        }
                        p.cmd = outStr;
                    }
                    break;
                case 1: // Modbus
                case 3:
                    ushort regAddress = 289;
                    if (enStatus == 1)
                    {
                        ModUtil.toModWriteSingleCoilCmd(io, ref p, regAddress, true);
                    }
                    else
                    {
                        ModUtil.toModWriteSingleCoilCmd(io, ref p, regAddress, false);
                    }
                    break;
            }
        }

        public static void GetPWMDIOStatus(CIO io, ref CmdDebug p)
        {
            // Has only an ASCII form, @xxDI. With useProtocol above 0, p.cmd is left unchanged.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = string.Format("@{0:X2}DI", io.netAddress);
                }
                p.cmd = outStr;
            } // No Modbus
        }
        public static void GetPWMDO(CIO io, ref CmdDebug p)
        {
            // Reads pwmCh coils starting at 0 with function 1. GetPWMDI reads the same count
            // starting at 32.
            ushort regAddress = 0;// address(dec) 0000
            ModUtil.toModReadCoilsCmd(io, ref p, 1, regAddress, io.module.pwmCh);
        }

        public static void GetPWMDI(CIO io, ref CmdDebug p)
        {
            ushort regAddress = 32;
            ModUtil.toModReadCoilsCmd(io, ref p, 1, regAddress, io.module.pwmCh);
        }   

        public static void SetLEDDataCmd(CIO io, ref CmdDebug p, string ledStr)
        {
            // ASCII sends ledStr as given, after Z for 7011 and after 9 for other modules. Modbus
            // parses ledStr as a decimal number and writes it to register 495. Convert.ToUInt16
            // throws for text that is not a whole number from 0 to 65535. Values above 32767 keep
            // their bits but turn negative in the short cast, so 40000 becomes -25536.
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            if (io.module.ID == "7011")
                            {
                                outStr = string.Format("${0:X2}Z{1}", io.netAddress, ledStr);
                            }
                            else
                            {
                                outStr = string.Format("${0:X2}9{1}", io.netAddress, ledStr);
                            }
                        }
                        else
                        {
                        }
                        p.cmd = outStr;
                    }
                    break;
                case 1:// Modbus
                case 3:
                    ushort regAddress = Convert.ToUInt16(ledStr);
                    ModUtil.toModWriteInt(io, ref p, 495, (short)regAddress);
                    break;
            }
        }

        public static short GetMulti_AI_DOStatus(CIO io, ref CmdDebug p, ref short dOVal, byte[] bitArr)
        {
            // Unlike the builders, this sends the DO status request and decodes the reply. dOVal
            // receives the port value, and bitArr receives its bits through Protocol.toBinary over
            // doCh channels. It returns NoError, IsRejected for an ASCII reply that does not start
            // with !, or the transport's error code.
            short retVal = 0;
            short rTimes = 0;
            short rLen = 0;
            string rec = string.Empty;
            p.cmdType = -1;
            // rBytes, from DIOProtocol.toByte(doCh), is the number of data bytes of the Modbus
            // reply folded into dOVal.
            short rBytes = DIOProtocol.toByte(io.module.doCh);
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    string outStr = string.Empty;
                    if (io.module.moduleType == -1)
                    {
                        outStr = string.Format("@{0:X2}DI", io.netAddress);
                    }
                    p.cmd = outStr;
                    retVal = IOAPI.doDCONCmd(io, p, ref rLen, outStr, ref rec, ref rTimes) ;
                    if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                    {
                        p.responseTime = rTimes;
                        p.rec = rec;
                        // The port value is in reply characters 3 and 4, as hex. A reply beginning
                        // !0105 gives dOVal 5.
                        if (rec[0] == '!')
                        {
                            dOVal = Convert.ToInt16(rec.Substring(3, 2), 16);
                            Protocol.toBinary((uint)dOVal, io.module.doCh, bitArr);
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                            retVal = (int)ErrorCode.IsRejected; // Has Response but Data Error 
                    }
                    break;
                case 1: // Modbus
                case 3:
                    short fCode = 1;// FC_READ_COIL_STATUS;
                    // The raw frame is the address, function 1, start 00 00, then 00 and doCh in
                    // hex. 8 channels at address 1 give 01 01 00 00 00 08.
                    p.cmd = String.Format("{0:X2}", io.netAddress) + String.Format(" {0:X2}", fCode) + " 00 00 00 " + String.Format("{0:X2}", io.module.doCh);
                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rBuff = new byte[1024];
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rLen, rBuff, ref rTimes);
                    if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                    {
                        dOVal = 0;
                        // Data bytes start at rBuff[3], after the address, function and byte
                        // count, and are combined low byte first. 0x34 followed by 0x12 gives
                        // 0x1234.
                        for (int i = 0; i < rBytes; i++)
                            dOVal = (short)(dOVal + (short)(rBuff[3 + i] << (i * 8)));
                        Protocol.toBinary((uint)dOVal, io.module.doCh, bitArr);
                        p.responseTime = rTimes;
                        p.rec = Protocol.ModbusByteToStr(rBuff, rLen);
                        retVal = (int)ErrorCode.NoError;
                    }
                    else
                    {
                        // On failure the code from IOAPI.doModbusCmd is returned, with the
                        // response time and the raw bytes still recorded in p.
                        p.responseTime = rTimes;
                        p.rec = Protocol.ModbusByteToStr(rBuff, rLen);
                    }
                    break;
            }
            return retVal;

        }
        public static void Get_GPS_DataCmd(CIO io, ref CmdDebug p)
        {
            // Plain modules under useProtocol -1 or 0 get #xx, such as #01 at address 1.
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    string outStr = string.Empty;
                    if (io.module.moduleType == -1)
                    {
                        outStr = string.Format("#{0:X2}", io.netAddress);
                    }
                    else
                    {
                    }
                    p.cmd = outStr;
                    break;
                case 1:// Modbus
                    break;
                case 3:
                    break;
            }
        }

        public static short GetAIAlarmON_HiLo(CIO io, ref CmdDebug p, short chIndex, ref short HiCh, ref short LoCh, byte[] HiBitArr, byte[] LoBitArr)
        {
            // Reads the high and low alarm states into HiCh and LoCh and their bit arrays. In
            // ASCII, chIndex -1 asks for all channels with @01RAO, and any other value asks for
            // one channel, such as @01RAO2 for channel 2.
            short retVal = 0;
            short rTimes = 0;
            short rLen = 0;
            string rec = string.Empty;
            p.cmdType = -1;
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    string outStr = string.Empty;
                    if (io.module.moduleType == -1)
                    {
                        if (chIndex == -1)
                            outStr = string.Format("@{0:X2}RAO", io.netAddress);
                        else
                            outStr = string.Format("@{0:X2}RAO{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                    }
                    p.cmd = outStr;
                    // When offline, the reply is the fixed !010000. It decodes to HiCh 0 from
                    // characters 3 to 4 and LoCh 0 from characters 5 to 6.
                    if (io.isOffline) // return 4 or 3 byte .
                    {
                        rec = "!010000";
                        retVal = (int)ErrorCode.NoError;
                    }
                    else
                    {
                        retVal = IOAPI.doDCONCmd(io, p, ref rLen, p.cmd, ref rec, ref rTimes);
                    }
                    if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                    {
                        p.responseTime = rTimes;
                        p.rec = rec;
                        if (rec[0] == '!')
                        {
                            HiCh = Convert.ToInt16(rec.Substring(3, 2), 16);
                            Protocol.toBinary((uint)HiCh, io.module.doCh, HiBitArr);
                            LoCh = Convert.ToInt16(rec.Substring(5, 2), 16);
                            Protocol.toBinary((uint)LoCh, io.module.doCh, LoBitArr);
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                            retVal = (int)ErrorCode.IsRejected; // Has Response but Data Error 
                    }
                    break;
                case 1:// Modbus
                case 3:
                    short fc_code = 1;
                    // The Modbus path depends on the ID. IDs containing 002 or 7026, and tAD4P2C2,
                    // read coils at 0x0120 for LoCh and 0x0130 for HiCh. IDs containing 2026 but
                    // not 7026, such as Z2026, read 0x02E0 and 0x02C0. Every other ID reads one
                    // holding register at 0x02C0 plus chIndex.
                    if (io.module.ID.IndexOf("002") >= 0 || io.module.ID.IndexOf("7026") >= 0 || io.module.ID == "tAD4P2C2")
                    {
                        fc_code = 1;
                        p.cmd = String.Format("{0:X2}", io.netAddress) + String.Format(" {0:X2}", fc_code) + " 01 20 00 " + String.Format("{0:X2}", io.module.doCh);
                        byte[] cmd1 = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuff1 = new byte[1024];
                        retVal = IOAPI.doModbusCmd(io, p, (short)cmd1.Length, cmd1, ref rLen, rBuff1, ref rTimes);
                        if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                        {
                            LoCh = rBuff1[3];
                            Protocol.toBinary((uint)LoCh, io.module.doCh, LoBitArr);
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff1, rLen);
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff1, rLen);
                        }
                        // to Alarm 
                        p.cmd = String.Format("{0:X2}", io.netAddress) + String.Format(" {0:X2}", fc_code) + " 01 30 00 " + String.Format("{0:X2}", io.module.doCh);
                        // This second request reuses rLen and rTimes and overwrites retVal, so the
                        // returned code, p.rec and p.responseTime reflect only the high-alarm
                        // read.
                        byte[] cmd2 = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuff2 = new byte[1024];
                        retVal = IOAPI.doModbusCmd(io, p, (short)cmd2.Length, cmd2, ref rLen, rBuff2, ref rTimes);
                        if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                        {
                            HiCh = rBuff2[3];
                            Protocol.toBinary((uint)HiCh, io.module.doCh, HiBitArr);

                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff2, rLen);
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff2, rLen);
                        }
                    }
                    else if(io.module.ID.IndexOf("2026") >= 0)
                    {
                        fc_code = 1;
                        p.cmd = String.Format("{0:X2}", io.netAddress) + String.Format(" {0:X2}", fc_code) + " 02 E0 00 " + String.Format("{0:X2}", io.module.doCh);
                        byte[] cmd1 = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuff1 = new byte[1024];
                        retVal = IOAPI.doModbusCmd(io, p, (short)cmd1.Length, cmd1, ref rLen, rBuff1, ref rTimes);
                        if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                        {
                            LoCh = rBuff1[3];
                            Protocol.toBinary((uint)LoCh, io.module.doCh, LoBitArr);
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff1, rLen);
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff1, rLen);
                        }
                        // to Alarm 
                        p.cmd = String.Format("{0:X2}", io.netAddress) + String.Format(" {0:X2}", fc_code) + " 02 C0 00 " + String.Format("{0:X2}", io.module.doCh);
                        byte[] cmd2 = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuff2 = new byte[1024];
                        retVal = IOAPI.doModbusCmd(io, p, (short)cmd2.Length, cmd2, ref rLen, rBuff2, ref rTimes);
                        if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                        {
                            HiCh = rBuff2[3];
                            Protocol.toBinary((uint)HiCh, io.module.doCh, HiBitArr);

                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff2, rLen);
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff2, rLen);
                        }
                    }
                    else // irregular RTU Case
                    {
                        // The register's two bytes give the two masks: rBuff1[3] is HiCh and
                        // rBuff1[4] is LoCh, each expanded over aiCh channels. Channel 3 reads
                        // register 0x02C3.
                        fc_code = 3;
                        p.cmd = String.Format("{0:X2}", io.netAddress) + String.Format(" {0:X2}", fc_code) + String.Format(" 02 {0:X2}", (0xc0 + chIndex)) + " 00 01";
                        byte[] cmd1 = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuff1 = new byte[1024];
                        retVal = IOAPI.doModbusCmd(io, p, (short)cmd1.Length, cmd1, ref rLen, rBuff1, ref rTimes);
                        if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                        {
                            HiCh = rBuff1[3];
                            Protocol.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                            LoCh = rBuff1[4];
                            Protocol.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff1, rLen);
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = rTimes;
                            p.rec = Protocol.ModbusByteToStr(rBuff1, rLen);
                        }
                    }
                    break;
            }
            return retVal;
        }
        public static short GetSimpleAI_AlarmStatus_DIO(CIO io, ref CmdDebug p)
        {
            // In the ASCII path this sends @xxDI and decodes the reply. For slot modules it also
            // writes the decoded alarm mode back into the stored SET_ALARM_STATUS command. The
            // Modbus path only builds a request and returns the initial 0.
            short retVal = 0;
            short rTimes = 0;
            short rLen = 0;
            short dOVal = 0;
            short HiCh = 0;
            short LoCh = 0;
            p.cmdType = -1;
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    string outStr = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == -1)
                    {
                        outStr = string.Format("@{0:X2}DI", io.netAddress);
                    }
                    p.cmd = outStr;
                    // For slot modules, or when offline, a reply is first made up from stored
                    // state. 87002 and tAD4P2C2 always get !0100000. Other modules map the stored
                    // SET_ALARM_STATUS command to a mode digit: D at position 2 gives 0, an M
                    // anywhere gives 1, an L gives 2. A missing command or a negative offset gives
                    // NoSupportThisCommand.
                    if (io.slotLocate >= 0 || io.isOffline) // slot
                    {
                        int offset = -1;
                        string scmd = string.Empty;
                        if (io.module.ID == "87002" || io.module.ID == "tAD4P2C2")
                        {
                            rec = "!0100000";
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            scmd = "SET_ALARM_STATUS";
                            string cmd = OffLineIO.GetCmd(io.slotLocate, scmd, ref offset);
                            if (cmd == string.Empty || offset < 0)
                                retVal = (int)ErrorCode.NoSupportThisCommand;
                            else
                            {
                                string v = Convert.ToChar(Convert.ToByte(cmd.Substring(cmd.Length - 3, 2), 16)).ToString();
                                if (cmd.Substring(2, 1) == "D")
                                    rec = "!0100000";
                                else if (cmd.IndexOf("M") >= 0)
                                    rec = "!0110000";
                                else if (cmd.IndexOf("L") >= 0)
                                    rec = "!0120000";
                                retVal = (int)ErrorCode.NoError;
                            }
                        }
                    }
                    // Online, the real reply replaces the made-up one and its error code replaces
                    // retVal, so the stored-state reply matters only when offline.
                    if (!io.isOffline)
                    {
                        retVal = IOAPI.doDCONCmd(io, p, ref rLen, outStr, ref rec, ref rTimes);
                    }
                    if (retVal == (int)ErrorCode.NoError) // Return 0, no Error 
                    {
                        p.responseTime = rTimes;
                        p.rec = rec;
                        // Reply layout: character 3 is the mode digit (HiCh), characters 4 to 5
                        // the DO value, and 6 to 7 LoCh, all in hex. !0120000 gives HiCh 2, dOVal
                        // 0 and LoCh 0.
                        if (rec[0] == '!')
                        {
                            HiCh = Convert.ToInt16(rec.Substring(3, 1), 16);
                            dOVal = Convert.ToInt16(rec.Substring(4, 2), 16);
                            LoCh = Convert.ToInt16(rec.Substring(6, 2), 16);
                            if (io.slotLocate >= 0) // slot
                            {
                                int offset = -1;
                                string scmd = string.Empty;
                                if (io.module.ID == "87002" || io.module.ID == "tAD4P2C2")
                                {
                                }
                                else
                                {
                                    scmd = "SET_ALARM_STATUS";
                                    // GetCmd is called again only to refresh offset for UpdateCmd;
                                    // its text is replaced by one of three fixed commands chosen
                                    // by HiCh. They satisfy the test above: the first has D at
                                    // position 2 for mode 0, the second contains M for mode 1, and
                                    // the third contains L. So a stored command read back offline
                                    // gives the same mode.
                                    string cmd = OffLineIO.GetCmd(io.slotLocate, scmd, ref offset);
                                    if (HiCh == 0)
                                        cmd = "40DA21F";
                                    else if (HiCh == 1)
                                        cmd = "40EAM21F";
                                    else
                                        cmd = "40EAL21F";
                                    string res = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offset, scmd, cmd);
                                }
                                retVal = (int)ErrorCode.NoError;
                            }
                            retVal = (int)ErrorCode.NoError;
                        }
                        else
                            retVal = (int)ErrorCode.IsRejected; // Has Response but Data Error 
                    }
                    break;
                case 1:// Modbus
                case 3:
                    // coiltype starts at 2 and is passed by reference to ModTable.GetModbus.
                    // Whatever value it comes back with is used as the read function for one
                    // register at the returned address.
                    p.cmdType = -1;
                    ushort coiltype = 2;
                    ushort regAddress = 0;
                    string name = string.Empty;
                    if (ModTable.GetModbus(io, p, ref coiltype, ref regAddress, ref name))
                    {
                        ModUtil.toModReadRegistersCmd(io, ref p, (short)coiltype, regAddress, 1);
                    }
                    else
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    break;
            }
            return retVal;
        }

        public static void GetCounter_Freq_CFCmd(CIO io, ref CmdDebug p, short chIndex)
        {
            // ASCII reads one counter with #xxc, or #xxSsCc on slot modules. Modbus reads two
            // input registers per channel, starting at twice the channel, so channel 3 reads
            // registers 6 and 7.
            if (io.useProtocol < 1)
            {
                string outStr = string.Empty;
                if (io.module.moduleType == -1)
                {
                    outStr = "#" + String.Format("{0:X2}", io.netAddress) + String.Format("{0:X1}", chIndex);
                }
                else
                {
                    outStr = "#" + String.Format("{0:X2}S{1:X1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = outStr;
            }
            else
            {
                ModUtil.toModReadRegistersCmd(io, ref p, 4, (ushort)(chIndex * 2), 2); // 2 = 4 byte - overflow counter
            }
        }

        public static void ClearCounter_CFCmd(CIO io, ref CmdDebug p, short chIndex)
        {
            switch (io.useProtocol)
            {
                case -1:
                case 0: // ICP-DAS
                    // The ASCII form is built only for plain modules: $xx6 plus the channel, so
                    // channel 2 gives $0162 at address 1.
                    if (io.module.moduleType == -1)
                    {
                        string outStr = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            outStr = string.Format("${0:X2}6{1:X1}", io.netAddress, chIndex);
                        }
                        else
                        {
                            outStr = string.Format("${0:X2}S{1:X1}C{2:X1}6", io.netAddress, io.slotLocate, chIndex);
                        }
                        p.cmd = outStr;
                    }
                    break;
                case 1: // Modbus
                case 3:
                    ushort regAddress = 0;
                    // The Modbus coil address depends on the ID. IDs containing 7088 use 64 +
                    // channel, exactly 7084 uses 512 + channel, and all others use 132 + channel,
                    // so channel 1 on 7080 is coil 133. The channel is cast to byte before the
                    // sum.
                    if (io.module.ID.IndexOf("7088") >= 0)
                        regAddress = (ushort)(64 + (byte)chIndex);
                    else if (io.module.ID == "7084")
                    {
                        regAddress = (ushort)(512 + (byte)chIndex);
                    }
                    else
                    {
                        regAddress = (ushort)(132 + (byte)chIndex);
                    }

                    ModUtil.toModWriteSingleCoilCmd(io, ref p, regAddress, true);
                    break;
            }
        }
    }
}
