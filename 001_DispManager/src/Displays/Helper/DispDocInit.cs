using System;
using System.Windows.Media;
using DispManager.Components.Storage;
using DispManager.Displays.Components;
using DispManager.ViewModel;
using Pelmeto.S302;
using Pelmeto.SXDisplay;
using Pelmeto.SXDisplay.SX502;
using Pelmeto.SXEditor;
using Pelmeto.SXEditor.Corrections;
using Pelmeto.SXEditor.Decorations;

namespace DispManager.Displays.Helper
{
    /// <summary>
    /// Sets up the Pelmeto parts of a display document (CPU, LED view, seven-segment view, editor)
    /// from the document's DisplayInfo, the same way for every document type.
    /// </summary>
    internal static class DispDocInit
    {
        /// <summary>
        /// A SX502 CPU with the colour mapping, the paging interval (s) and the user fonts of the
        /// display. updateCustomMacros (may be null) is called when the CPU renders a macro page.
        /// </summary>
        public static SX502CPU CreateSXCpu(SX502FontDisposer fontDisposer, ISX502ColorMapping colorMapping, int pageDelay,
            UserFontInfo userFontInfo, EventHandler updateCustomMacros)
        {
            if (fontDisposer == null)
                throw new ArgumentNullException("fontDisposer");

            SX502CPU cpu = new SX502CPU(fontDisposer);
            cpu.ColorMapping = colorMapping;
            cpu.PagingInterval = pageDelay;
            SetSXCpuUserFonts(cpu, userFontInfo);
            if (updateCustomMacros != null)
                cpu.UpdateCustomMacros += updateCustomMacros;
            return cpu;
        }

        /// <summary>
        /// The CPU looks its user fonts up by path in the font disposer, which loaded them before.
        /// </summary>
        public static void SetSXCpuUserFonts(SX502CPU cpu, UserFontInfo userFontInfo)
        {
            if (cpu == null)
                throw new ArgumentNullException("cpu");
            if (userFontInfo == null)
                throw new ArgumentNullException("userFontInfo");

            cpu.UserFontHalfHeight = userFontInfo.PathUserFontHalfHeight;
            cpu.UserFontFullHeight = userFontInfo.PathUserFontFullHeight;
        }

        /// <summary>
        /// Size, mode and the palette of the colour mode of a LED matrix view.
        /// </summary>
        public static void InitDisplay(SXDispEx disp, SXDispInfo dispInfo)
        {
            if (disp == null)
                throw new ArgumentNullException("disp");
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            disp.LedX = dispInfo.LedX;
            disp.LedY = dispInfo.LedY;
            disp.DisplayMode = dispInfo.DisplayMode;
            switch (dispInfo.ColorMode)
            {
                case DisplayColorMode.MonoRed:
                    disp.ColorPalette = new SX502RedMonochromeColors();
                    break;
                case DisplayColorMode.MonoGreen:
                    disp.ColorPalette = new SX502GreenMonochromeColors();
                    break;
                case DisplayColorMode.MonoYellow:
                    disp.ColorPalette = new SX502YellowMonochromeColors();
                    break;
                case DisplayColorMode.MonoWhite:
                    disp.ColorPalette = new SX502WhiteMonochromeColors();
                    break;
                default:
                    disp.ColorPalette = new SX502Colors();
                    break;
            }
        }

        /// <summary>
        /// Digits, colons and a new control unit of a seven-segment view; a monochrome display
        /// shows all three colours in its one colour.
        /// </summary>
        public static void InitDisplay(S302Disp disp, SDispInfo dispInfo)
        {
            if (disp == null)
                throw new ArgumentNullException("disp");
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            disp.DigitNr = dispInfo.DigitNo;
            ColonPosList colons = new ColonPosList();
            foreach (int colon in dispInfo.GetColon())
            {
                colons.Add(colon);
            }
            disp.ColonPos = colons;

            S302CtrlUnit ctrlUnit = new S302CtrlUnit();
            Brush mono = null;
            if (dispInfo.ColorMode == DisplayColorMode.MonoRed)
                mono = ctrlUnit.RedColor;
            else if (dispInfo.ColorMode == DisplayColorMode.MonoGreen)
                mono = ctrlUnit.GreenColor;
            else if (dispInfo.ColorMode == DisplayColorMode.MonoYellow)
                mono = ctrlUnit.YellowColor;
            else if (dispInfo.ColorMode == DisplayColorMode.MonoWhite)
                mono = Brushes.White;
            if (mono != null)
            {
                ctrlUnit.RedColor = mono;
                ctrlUnit.GreenColor = mono;
                ctrlUnit.YellowColor = mono;
            }
            disp.CtrlUnit = ctrlUnit;
        }

        /// <summary>
        /// Colours the SX502 commands (and the custom macros, if any), corrects redundant ones and
        /// puts the SX502 line break before each new line that Enter starts.
        /// </summary>
        public static void InitEditor(SXEditEx edit, ICustomMacros customMacros = null)
        {
            if (edit == null)
                throw new ArgumentNullException("edit");

            edit.DecorationScheme = new DecorationSchemeSX502() { CustomMacros = customMacros }.Scheme;
            edit.CorrectionScheme = CorrectionSchemeSX502.Scheme;
            edit.EndOfLine = SX502Cmd.lineBreak;
        }

        public static SX502CpuController CreateSx502CpuController(SX502CPU cpu, SXEditEx edit,
            SX502CpuController.AutoPagingEventHandler autoPagingChanged)
        {
            SX502CpuController controller = new SX502CpuController(cpu, edit);
            if (autoPagingChanged != null)
                controller.AutoPagingChanged += autoPagingChanged;
            return controller;
        }

        /// <summary>
        /// The fixed-text list of a document, starting in the stored text mode.
        /// </summary>
        public static SXFixTextDispHandler CreateFixTextHandler(SXEditEx edit, DocMainWndVM docMainWndVM, TextMode textMode,
            EventHandler<EventArgs> textModeChanged)
        {
            SXFixTextDispHandler handler = new SXFixTextDispHandler(edit, docMainWndVM);
            handler.TextMode = textMode;
            if (textModeChanged != null)
                handler.TextModeChanged += textModeChanged;
            return handler;
        }
    }
}
