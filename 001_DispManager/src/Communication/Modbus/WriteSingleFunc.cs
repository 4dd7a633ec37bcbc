/*
 * Modbus single-write function codes for coils and registers.
 */
namespace DispManager.Communication.Modbus
{
    public enum WriteSingleFunc
    {
        WriteSingleCoil = 5,
        WriteSingleRegister = 6,
    }
}
