using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pelmeto.SXDisplay.SX502;
using Pelmeto.SXTools;
using Pelmeto.SXTools.Fonts;
using Xunit;

namespace DispManager.Tests.Pelmeto
{
    public class SXFontTests : IDisposable
    {
        // The built-in fonts are copied beside the program, as MainWindow finds them.
        private static readonly string FontDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SXFonts");
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), "sxfonts-" + Guid.NewGuid().ToString("N"));

        public SXFontTests()
        {
            Directory.CreateDirectory(_tempDir);
        }

        public void Dispose()
        {
            Directory.Delete(_tempDir, true);
        }

        [Fact]
        public void ShippedFontsLoadThroughTheFontDisposer()
        {
            SX502FontDisposer fonts = new SX502FontDisposer();
            fonts.InitializeAcalaFonts(FontDir);

            // 'A' of the 7-row font, one byte per column, row 0 = bit 0.
            SX502CharacterSet acala7 = fonts.Acala(SXFonts.Acala7);
            Assert.Equal(FontHeight.Half, acala7.Height);
            Assert.Equal(new byte[] { 0x3E, 0x09, 0x09, 0x3E, 0x00 }, acala7.CharUpperPart('A'));
            // The extended slot of the same file doubles every column.
            Assert.Equal(new byte[] { 0x3E, 0x3E, 0x09, 0x09, 0x09, 0x09, 0x3E, 0x3E, 0x00, 0x00 }, fonts.Acala(SXFonts.Acala7Ex).CharUpperPart('A'));

            // Full-height fonts have a lower part (the descender of 'g'), and the sign's special
            // characters have glyphs.
            foreach (SXFonts font in new[] { SXFonts.Acala14C, SXFonts.Acala16, SXFonts.Acala16C })
            {
                SX502CharacterSet set = fonts.Acala(font);
                Assert.Equal(FontHeight.Full, set.Height);
                Assert.Contains(set.CharLowerPart('g'), b => b != 0);
                Assert.Contains(set.CharUpperPart(SXEncoding.GetBytes(new[] { 'Ü' })[0]), b => b != 0);
                Assert.DoesNotContain(set.CharUpperPart(' '), b => b != 0);
            }

            // The default user fonts of every new display pass the height check of the user-font
            // dialog; the half-height one is proportional.
            string half = Path.Combine(FontDir, SX502FontDisposer.ACALA7P);
            Assert.True(fonts.AddUserFont(half, FontHeight.UserFontHalfHeight));
            Assert.True(fonts.AddUserFont(Path.Combine(FontDir, SX502FontDisposer.ACALA14), FontHeight.UserFontFullHeight));
            Assert.True(fonts.GetUserFont(half).GetCharacterWidth('i') < fonts.GetUserFont(half).GetCharacterWidth('M'));
        }

        [Fact]
        public void ABadFontFileIsReportedOnceAndTheOthersStillLoad()
        {
            foreach (string file in Directory.GetFiles(FontDir, "*.sxf"))
            {
                File.Copy(file, Path.Combine(_tempDir, Path.GetFileName(file)));
            }
            // Acala16C.sxf backs two slots; cut it inside the glyph data.
            string bad = Path.Combine(_tempDir, "Acala16C.sxf");
            byte[] data = File.ReadAllBytes(bad);
            File.WriteAllBytes(bad, data.Take(data.Length / 2).ToArray());

            SX502FontDisposer fonts = new SX502FontDisposer();
            Exception e = Assert.Throws<Exception>(() => fonts.InitializeAcalaFonts(_tempDir));

            List<string> failed = (List<string>)e.Data["FontPath"];
            Assert.Single(failed);
            Assert.EndsWith("Acala16C.sxf", failed[0]);
            Assert.Null(fonts.Acala(SXFonts.Acala16C));
            Assert.NotNull(fonts.Acala(SXFonts.Acala16));
        }

        [Fact]
        public void AReceivedFontIsStoredAndLoadedAsUserFont()
        {
            SXCharacterSet font = new SXCharacterSet();
            font.Create(6, 16, 0x20, 0x7f, FontSpacing.Proprotional);
            bool[][] bar = font.CreateCharacterMatrix(16, 6);
            for (int y = 0; y < 16; y++)
            {
                bar[y][2] = true;
            }
            font.SetCharacter(bar, '|');
            string path = Path.Combine(_tempDir, "user.sxf");
            Assert.True(font.Store(path));

            SXCharacterSet loaded = new SXCharacterSet();
            loaded.Load(path);
            Assert.Equal(FontHeight.Full, loaded.Height);
            Assert.Equal(FontSpacing.Proprotional, loaded.Spacing);
            Assert.Equal(3, loaded.GetCharacterWidth('|'));
            Assert.True(loaded.GetCharacter('|')[15][2]);
            Assert.Equal(SXCharacterSet.CODE_PAGE_PELMETO, loaded.CodePage);

            // As a display document registers its user font: the height must match.
            SX502FontDisposer fonts = new SX502FontDisposer();
            Assert.Throws<InvalidOperationException>(() => fonts.AddUserFont(path, FontHeight.UserFontHalfHeight));
            Assert.True(fonts.AddUserFont(path, FontHeight.UserFontFullHeight));
            // Column 2 lit in all 16 rows; width 3 plus the proportional spacing of 2.
            Assert.Equal(new byte[] { 0, 0, 0xFF, 0, 0, 0 }, fonts.GetUserFont(path).CharUpperPart('|'));
            Assert.Equal(5, fonts.GetUserFont(path).GetCharacterWidth('|'));
        }

        [Fact]
        public void ABadHeaderIsRejectedAndTheLoadedFontKept()
        {
            SXCharacterSet font = new SXCharacterSet();
            font.Load(Path.Combine(FontDir, "Acala7.sxf"));
            string bad = Path.Combine(_tempDir, "bad.sxf");
            byte[] data = File.ReadAllBytes(font.FontFile);
            data[0] = 1;  // charCount no longer matches the mapping range
            File.WriteAllBytes(bad, data);

            Assert.Throws<IOException>(() => font.Load(bad));
            Assert.Equal(String.Empty, font.FontFile);
            Assert.True(font.GetCharacter('A')[0][1]);
        }

        [Fact]
        public void AFontGoesToTheSignFormatAsHexAndBack()
        {
            // A 14-row font takes two bytes per column on the sign.
            SXCharacterSet font = new SXCharacterSet();
            font.Load(Path.Combine(FontDir, "Acala14C.sxf"));

            byte[] cpu = new SXCpuCharacterSetConverter(font).ToSXCpuFormat();
            byte[] ascii = BinAsciiConverter.ToAscii(cpu);
            // 256 characters, little endian, then width 7 and 14 rows.
            Assert.Equal("0001070E", Encoding.ASCII.GetString(ascii, 0, 8));

            // The receiver reads the header first and from it the size of the whole font.
            byte[] received = BinAsciiConverter.ToBinary(ascii);
            CharsetHeaderSXCpu header = SXCpuCharacterSetConverter.ToSXCpuHeader(received, 0, SXCpuCharacterSetConverter.SXCpuHeaderBytes);
            Assert.Equal(received.Length, SXCpuCharacterSetConverter.CalcCharSetBytes(header));

            SXCharacterSet back = new SXCharacterSet();
            new SXCpuCharacterSetConverter(back).ToPCFormat(received);
            Assert.Equal(FontSpacing.Mono, back.Spacing);
            for (int code = 0; code < 256; code++)
            {
                Assert.Equal(font.GetCharacter(code), back.GetCharacter(code));
            }
        }

        [Fact]
        public void BadSignDataIsRejected()
        {
            // charCount 2 for the range 0x20..0x20
            byte[] header = { 0x02, 0x00, 0x05, 0x07, 0x20, 0x20, 0x01 };
            Assert.Throws<ArgumentException>(() => SXCpuCharacterSetConverter.ToSXCpuHeader(header));
            Assert.Throws<ArgumentOutOfRangeException>(() => SXCpuCharacterSetConverter.ToSXCpuHeader(header, 0, 6));
            Assert.Throws<ArgumentException>(() => BinAsciiConverter.ToBinary(Encoding.ASCII.GetBytes("0A1")));
            Assert.Equal(new byte[] { 0x3C, 0xAF }, BinAsciiConverter.ToBinary(Encoding.ASCII.GetBytes("3caF")));
        }
    }
}
