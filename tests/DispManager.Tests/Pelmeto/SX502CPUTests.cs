using System;
using System.IO;
using Pelmeto.SXDisplay;
using Pelmeto.SXDisplay.SX502;
using Xunit;

namespace DispManager.Tests.Pelmeto
{
    public class SX502CPUTests
    {
        // Test double of the LED matrix: records the colour index of each pixel (-1 = off).
        private class LedPanel : ISXDisplay
        {
            public readonly int[,] Pixels;

            public LedPanel(int ledX, int ledY, SXDispMode mode)
            {
                LedX = ledX;
                LedY = ledY;
                DisplayMode = mode;
                Pixels = new int[ledX, ledY];
            }

            public int LedX { get; private set; }
            public int LedY { get; private set; }
            public SXDispMode DisplayMode { get; private set; }
            public IColorPalette ColorPalette { get; set; }
            public int Updates { get; private set; }

            public void SetPixel(int x, int y, int colorIndex)
            {
                Pixels[x, y] = colorIndex;
            }

            public void UpdateDisplay()
            {
                Updates++;
            }
        }

        private class ColorMapping : ISX502ColorMapping
        {
            public int Red { get { return 1; } }
            public int Green { get { return 2; } }
            public int Orange { get { return 3; } }
        }

        private static SX502CPU CreateCpu()
        {
            SX502FontDisposer fonts = new SX502FontDisposer();
            fonts.InitializeAcalaFonts(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SXFonts"));
            // As the display documents create it, with a paging interval in seconds.
            return new SX502CPU(fonts) { ColorMapping = new ColorMapping(), PagingInterval = 3 };
        }

        [Fact]
        public void ACommandIsDrawnInItsColoursAndLines()
        {
            // Two lines of 8 rows on 12 x 16 LEDs, as a new SX502 default display.
            LedPanel panel = new LedPanel(12, 16, SXDispMode.Sub1Disp);
            using (SX502CPU cpu = CreateCpu())
            {
                cpu.AddDisplay(panel);
                cpu.Command = "A$A1B$CC";

                // 'A' red from column 0, 'B' green from column 5; column 0 of 'A' is lit in rows 1-5.
                Assert.Equal(-1, panel.Pixels[0, 0]);
                Assert.Equal(1, panel.Pixels[0, 1]);
                Assert.Equal(2, panel.Pixels[5, 0]);
                // 'C' on the second line, still green.
                Assert.Equal(2, panel.Pixels[0, 9]);
                Assert.Equal(-1, panel.Pixels[0, 15]);
                Assert.True(panel.Updates > 0);
                Assert.False(cpu.Paging);

                // A variable insert beyond the variables held so far is padded with blanks.
                cpu.Command = "$VP4";
                cpu.Command = "$VEab";
                Assert.Equal("    ab", cpu.Variables);
            }
        }

        [Fact]
        public void TextThatDoesNotFitIsPagedToTheCaret()
        {
            // One line of two characters: "ABCDEF" takes three pages.
            using (SX502CPU cpu = CreateCpu())
            {
                cpu.AddVirtualDisplay(8, 10, SXDispMode.Sub1Disp);
                cpu.Command = "ABCDEF";
                Assert.True(cpu.Paging);
                Assert.EndsWith("AB", cpu.PageTextCommand);

                // Caret at 'E' shows the third page.
                cpu.PageToPosition(4, true);
                Assert.EndsWith("EF", cpu.PageTextCommand);
                Assert.False(cpu.AutoPaging);
            }
        }

        [Fact]
        public void AMacroChangeRendersTheVirtualPageAgain()
        {
            using (SX502CPU cpu = CreateCpu())
            {
                cpu.AddVirtualDisplay(16, 120, SXDispMode.Sub1Disp);
                DefaultCustomMacros macros = new DefaultCustomMacros();
                cpu.CustomMacros = macros;
                int updates = 0;
                cpu.UpdateCustomMacros += (s, e) => updates++;
                cpu.Command = "Ist {Ist}";

                macros.Update((int)DefaultCustomMacros.MacroIndex.Ist, "42");
                macros.UpdateComplete();

                Assert.Equal(1, updates);
                Assert.EndsWith("Ist 42", cpu.PageTextCommand);
            }
        }
    }
}
