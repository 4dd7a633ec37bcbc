/*
 * Serial-port command target exposing its name, port, description, error text and activation
 * state; StartCom returns a success flag and StopCom ends communication.
 */
using System.IO.Ports;

namespace DispManager.Components.Interfaces
{
    internal interface IExtSerPortCmdTarget
    {
        string TargetName { get; }
        string SerPort { get; set; }
        string Description { get; }
        string ErrorMsg { get; }
        bool Activated { get; }

        bool StartCom();
        void StopCom();
    }
}
