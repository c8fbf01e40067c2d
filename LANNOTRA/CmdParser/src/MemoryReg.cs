/*
 * A named block of registers: which Modbus table it lies in and how many registers it has.
 */
namespace LANNOTRA
{
    public class MemoryReg
    {
        public string regName = string.Empty;
        public RegType regType = RegType.Coil;
        public int RegCount = 0;

        public MemoryReg(string name)
        {
            regName = name;
        }
    }
}
