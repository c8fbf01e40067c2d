using System.Collections.Generic;

namespace LANNOTRA
{
    /// <summary>
    /// One module as the caller sees it: where it is, how it is spoken to, and what it holds.
    /// </summary>
    public class CIO
    {
        public int netAddress = 1;
        /// <summary>
        /// -1 for a module on its own, otherwise the slot that holds it.
        /// </summary>
        public int slotLocate = -1;
        /// <summary>
        /// -1 or 0: ASCII. 1: Modbus, requests as spaced hex ("DLL"). Other values: Modbus, ":" form.
        /// </summary>
        public int useProtocol = 0;
        public bool isOffline = false;
        /// <summary>
        /// True when the module is reached over TCP (a serial-to-TCP server), else over comPort.
        /// </summary>
        public bool isRemote = false;
        public string remoteHost = string.Empty;
        public int remotePort = 0;
        public string comPort = string.Empty;
        public int baudRate = 9600;
        /// <summary>
        /// Milliseconds to wait for a reply.
        /// </summary>
        public int timeOut = 1000;
        /// <summary>
        /// Input type code.
        /// </summary>
        public short TT = 0;
        public List<CmdDebug> serviceList = new List<CmdDebug>();
        public CModule module = new CModule();
    }
}
