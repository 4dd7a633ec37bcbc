/*
 * Routes the Send, Receive and ToggleConnect commands from the WPF command system to whichever
 * IComDocument is currently assigned. The constructor builds one CommandBinding per command,
 * AddCommandBindings attaches them to a UI element, and WPF then asks the CanExecute handlers and
 * calls the Executed handlers. ComDocument can be replaced or set to null at any time, and while
 * it is null every command reports that it cannot execute.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Displays.Interfaces;

namespace DispManager.CmdHandler.Display
{
    class ComCmdHandler
    {
        CommandBinding _sendCmdBinding;
        CommandBinding _receiveCmdBinding;
        CommandBinding _toggleConnectCmdBinding;

        public IComDocument ComDocument { get; set; }

        public ComCmdHandler()
        {
            _sendCmdBinding = new CommandBinding(CommunicationCommands.Send,
                                                 HandleSendExecuted,
                                                 HandleSendCanExecute);

            _receiveCmdBinding = new CommandBinding(CommunicationCommands.Receive,
                                                    HandleReceiveExecuted,
                                                    HandleReceiveCanExecute);

            _toggleConnectCmdBinding = new CommandBinding(CommunicationCommands.ToggleConnect,
                                                          HandleToggleConnectExecuted,
                                                          HandleToggleConnectCanExecute);
        }

        /// <summary>
        /// The commands reach this handler only after their bindings are attached here. A null
        /// element throws before any binding is added.
        /// </summary>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(_sendCmdBinding);
            cmdBindingElement.CommandBindings.Add(_receiveCmdBinding);
            cmdBindingElement.CommandBindings.Add(_toggleConnectCmdBinding);

        }

        void HandleSendCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ComDocument == null)
            {
                e.CanExecute = false;
                return;
            }
            // Send is enabled only while the document is connected and also reports that it can
            // send. Receive follows the same rule with CanReceive.
            e.CanExecute = ComDocument.Connected && ComDocument.CanSend;
        }
        void HandleSendExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // There is no null check here because Executed relies on CanExecute having returned
            // true, and that requires a non-null document.
            ComDocument.Send();
        }
        void HandleReceiveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ComDocument == null)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = ComDocument.Connected && ComDocument.CanReceive;
        }
        void HandleReceiveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ComDocument.Receive();
        }
        void HandleToggleConnectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // ToggleConnect needs only a document, so it stays available in both the connected and
            // disconnected states.
            e.CanExecute = (ComDocument != null);
        }
        void HandleToggleConnectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The action depends on the current Connected state: a connected document is
            // disconnected with the argument true, and any other document is connected.
            if (ComDocument.Connected)
            {
                ComDocument.Disconnect(true);
            }
            else
            {
                ComDocument.Connect();
            }
        }
    }
}
