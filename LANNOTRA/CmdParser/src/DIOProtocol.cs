namespace LANNOTRA
{
    public static class DIOProtocol
    {
        /// <summary>
        /// The bytes that the given number of bits take.
        /// </summary>
        public static short toByte(short bits)
        {
            return (short)((bits + 7) / 8);
        }
    }
}
