/*
 * Modbus table kinds, data widths, and the result codes that the send methods return as short,
 * with NoError as 0.
 */
namespace LANNOTRA
{
    public enum RegType
    {
        Coil,
        Discrete_Input,
        Input,
        Holding
    }

    public enum UseDataType
    {
        Byte,
        Word,
        DWord
    }

    public enum ErrorCode
    {
        NoError = 0,
        IsRejected,
        NoSupportThisCommand,
        TimeOut,
        CRCError
    }
}
