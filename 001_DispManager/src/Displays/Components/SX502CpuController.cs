using System;
using System.Windows.Controls;

using Pelmeto.SXDisplay.SX502;
using Pelmeto.SXEditor;

namespace DispManager.Displays.Components
{
    /// <summary>
    /// Event arguments used by AutoPagingHandler.
    /// </summary>
    public class AutoPagingEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a value indicating whether auto paging is activated.
        /// </summary>
        public bool AutoPaging { get; private set; }
       
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoPagingEventArgs"/> class.
        /// </summary>
        /// <param name="autoPaging">if set to <c>true</c> auto paging is activated.</param>
        public AutoPagingEventArgs(bool autoPaging)
        {
            AutoPaging = autoPaging;
        }
    }

    /// <summary>
    /// Keeps an SX502 display in step with the editor, paging to the caret, and reports changes in
    /// auto paging.
    /// </summary>
    public class SX502CpuController
    {
        /// <summary>
        /// AutoPagingEventHandler for DisplayDispatcher to notify if auto paging was activated or deactivated 
        /// after last request.
        /// </summary>
        /// <param name="source">Source of event</param>
        /// <param name="e">Event argument which tells if the display is currently on auto paging</param>
        public delegate void AutoPagingEventHandler(object source, AutoPagingEventArgs e);
        /// <summary>
        /// Occurs when auto paging has been activated or deactivated by set command.
        /// </summary>
        public event AutoPagingEventHandler AutoPagingChanged;

        /// <summary>
        /// Required and never null after construction.
        /// </summary>
        private SX502CPU _sx502Cpu;
        private bool _autoPaging;
        private bool _previewText;

        /// <summary>
        /// Initializes a new instance of the <see cref="SX502CpuController" /> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="sx502Cpu"/> is null</exception>
        public SX502CpuController(SX502CPU sx502Cpu, SXEditEx sxEdit)
            : base()
        {
            if (sx502Cpu == null)
            {
                throw new ArgumentNullException("sx502Cpu");
            }

            _sx502Cpu = sx502Cpu;
            // The editor is optional. Without one, only the public methods drive the display.
            if (sxEdit != null)
            {
                // attach sxEdit control to Pager
                sxEdit.TextUpdated += HandleTextUpdated;
                sxEdit.CaretMoved += HandleCaretMoved;
            }
        }

        private void HandleTextUpdated(object sender, EventArgs e)
        {
            // Any edit ends preview mode.
            _previewText = false;
            var edit = sender as SXEditEx;
            UpdateText(edit);
        }

        private void HandleCaretMoved(object sender, EventArgs e)
        {
            var edit = sender as SXEditEx;
            // After a preview, the first caret move sends the editor text again instead of only
            // paging.
            if (_previewText)
            {
                _previewText = false;
                UpdateText(edit);
                return;
            }
            // Only the caret position is converted here; the text already on the display is kept.
            SX502TextConverter.Convert(edit.CaretIndex);
            _sx502Cpu.PageToPosition(SX502TextConverter.CursorPosition, true);
            RaiseAutoPagingChanged(_sx502Cpu.AutoPaging);
        }

        private void UpdateText(SXEditEx sxEdit)
        {
            // The conversion result is shared static state, so it must be read right after this
            // call.
            SX502TextConverter.Convert(sxEdit.Text, sxEdit.CaretIndex);

            _sx502Cpu.EnableCursor = true;
            _sx502Cpu.Command = SX502TextConverter.SX502Text;
            _sx502Cpu.PageToPosition(SX502TextConverter.CursorPosition, true);
            RaiseAutoPagingChanged(_sx502Cpu.AutoPaging);
        }

        /// <summary>
        /// Toggles display into AutoPaging mode.
        /// </summary>
        public void ToggleAutoPaging()
        {
            // Turning auto paging on first resets paging to -1 without the flag that
            // PageToPosition uses for caret paging.
            if (!_sx502Cpu.AutoPaging)
            {
                _sx502Cpu.PageToPosition(-1, false);
                _sx502Cpu.AutoPaging = true;
            }
            else
            {
                _sx502Cpu.AutoPaging = false;
            }

            RaiseAutoPagingChanged(_sx502Cpu.AutoPaging);
        }         

        /// <summary>
        /// Switches display into AutoPaging mode.
        /// </summary>
        public void ActivateAutoPaging()
        {
            // Unlike the toggle, this also hides the cursor. Calling it again when already on is
            // harmless.
            _sx502Cpu.EnableCursor = false;
            _sx502Cpu.PageToPosition(-1, false);
            _sx502Cpu.AutoPaging = true;

            RaiseAutoPagingChanged(_sx502Cpu.AutoPaging);
        }

        /// <summary>
        /// Sends DISPLAY command with passed parameter.
        /// </summary>
        public void PreviewText(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // Set first so the next caret move restores the editor text.
            _previewText = true;
            _sx502Cpu.EnableCursor = false;
            // The preview always starts at position 0 and shows without a cursor.
            SX502TextConverter.Convert(text, 0);
            _sx502Cpu.Command = SX502TextConverter.SX502Text;
            _sx502Cpu.PageToPosition(-1, false);
            _sx502Cpu.AutoPaging = true;
            RaiseAutoPagingChanged(_sx502Cpu.AutoPaging);
        }

        private void RaiseAutoPagingChanged(bool autoPaging)
        {
            // The event is raised only on a real change, judged against the last reported value.
            if (autoPaging != _autoPaging)
            {
                _autoPaging = autoPaging;
                OnAutoPagingChanged(autoPaging);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:AutoPagingChanged"/> event.
        /// </summary>
        private void OnAutoPagingChanged(bool autoPaging)
        {
            // With no subscriber, any change in auto paging throws, so a handler must be attached
            // before the display is driven.
            if (AutoPagingChanged == null)
            {
                throw new System.InvalidOperationException("No EventHandler registered");
            }

            var e = new AutoPagingEventArgs(autoPaging);
            AutoPagingChanged(this, e);
        }
    }
}
