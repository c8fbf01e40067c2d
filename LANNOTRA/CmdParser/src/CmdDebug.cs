using System.Collections.Generic;

namespace LANNOTRA
{
    /// <summary>
    /// One command: its name, the request built for it, and the module's reply.
    /// </summary>
    public class CmdDebug
    {
        public string cmdName = string.Empty;
        public string cmd = string.Empty;
        public string rec = string.Empty;
        public short responseTime = 0;
        public int cmdType = 0;
        public bool useSharedMemory = false;
        public RegType registerType = RegType.Coil;
        public int dataSize = 0;
        public int registerCount = 0;
        public UseDataType dataType = UseDataType.Byte;
        public List<MemoryReg> memRegList = null;

        public CmdDebug(string name)
        {
            cmdName = name;
        }
    }
}
