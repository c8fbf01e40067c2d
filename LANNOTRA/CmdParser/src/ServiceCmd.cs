/*
 * A read request text with its register count, size and type.
 */
namespace LANNOTRA
{
    public class ServiceCmd
    {
        public string readCmd = string.Empty;
        public int readRegCount = 0;
        public int readRegDataSize = 0;
        public int readRegType = 0;
    }
}
