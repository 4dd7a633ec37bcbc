/*
 * Modbus read function codes, each set to its protocol number.
 */
namespace DispManager.Communication.Modbus
{
    public enum ReadFunc
    {
        ReadCoils = 1,
        ReadDiscreteInputs = 2,
        ReadHoldingRegisters = 3,
        ReadInputRegisters = 4,
    }
}
