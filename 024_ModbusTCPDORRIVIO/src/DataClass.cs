/*
 * Holds only a nested enum listing the supported data kinds.
 */
namespace ModbusTCP.DORRIVIO
{
    public class DataClass
    {
        public enum DataType { INT, DINT, REAL, BLANK, ASCII, BOOL };
    }
}
