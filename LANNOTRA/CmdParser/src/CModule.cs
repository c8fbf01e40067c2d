/*
 * Holds one module's model ID and how many channels of each kind it has; Document.LoadModuleINI
 * fills the counts from Module.ini.
 */
namespace LANNOTRA
{
    public class CModule
    {
        public string ID = string.Empty;
        public int moduleType = -1;
        public short aiCh = 0;
        public short aoCh = 0;
        public short diCh = 0;
        public short doCh = 0;
        public short cfCh = 0;
        public short pwmCh = 0;
        public int specialVer = 0;
        public bool autoConfig = false;
    }
}
