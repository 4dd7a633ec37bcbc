/*
 * Modbus write-multiple function codes for coils and registers.
 */
namespace DispManager.Communication.Modbus
{
    public enum WriteMultipleFunc
    {
        WriteMultipleCoils = 15,
        WriteMultipleRegisters = 16,
    }
}
