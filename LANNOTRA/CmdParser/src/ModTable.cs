using System;
using System.Text.RegularExpressions;

namespace LANNOTRA
{
    /// <summary>
    /// The Modbus function and first register of the commands that CmdParser looks up by model.
    /// In a command, "CHn" stands for a channel, whose number is added to the register.
    /// </summary>
    public static class ModTable
    {
        static string[,] table =
        {
            // models, command, cmdType, function, first register
            { "7060,7065,87051,tAD4P2C2", "READ_CHn_DI_COUNTER", "-1", "3", "0" },
            { "7060,7065,87051,tAD4P2C2", "CLEAR_CHn_DI_COUNTER", "20", "5", "512" },
            { "tAD4P2C2", "OUTPUT_CHn_MFDO", "2", "5", "0" },
            { "7080,tAD4P2C2", "OUTPUT_DO", "2", "5", "0" },
            { "tAD4P2C2", "READ_SIMPLE_AI_DO_STATUS", "-1", "1", "0" },
            { "tAD4P2C2", "READ_SIMPLE_AI_DI_STATUS", "-1", "2", "32" },
        };

        public static bool GetModbus(CIO io, CmdDebug p, ref ushort function, ref ushort address, ref string name)
        {
            Match ch = Regex.Match(p.cmdName, @"CH(\d+)");
            string command = Regex.Replace(p.cmdName, @"CH\d+", "CHn");
            for (int i = 0; i < table.GetLength(0); i++)
            {
                if (Array.IndexOf(table[i, 0].Split(','), io.module.ID) >= 0 && table[i, 1] == command && table[i, 2] == p.cmdType.ToString())
                {
                    function = Convert.ToUInt16(table[i, 3]);
                    address = (ushort)(Convert.ToUInt16(table[i, 4]) + (ch.Success ? Convert.ToUInt16(ch.Groups[1].Value) : 0));
                    name = p.cmdName;
                    return true;
                }
            }
            return false;
        }
    }
}
