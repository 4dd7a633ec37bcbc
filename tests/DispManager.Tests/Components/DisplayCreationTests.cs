/*
 * Checks three parts of the display manager without the user interface: the wizard data converter,
 * the relay command builder and the command-line parser. The converter is tested by turning a
 * numeric XC display's wizard input into a DisplayInfo for both TCP and serial links.
 * NewWizardData gives each conversion test a fresh base, which the test then switches to one
 * communication mode. The parser test compiles and runs a helper program, because the parser reads
 * the command line of its own process.
 */
using System;
using System.Diagnostics;
using System.IO;
using DispManager.Components;
using DispManager.Components.DispWizard;
using DispManager.Components.RelayModule;
using DispManager.Components.Storage;
using DispManager.DisplayWizard.Data;
using Xunit;

namespace DispManager.Tests.Components
{
    public class DisplayCreationTests
    {
        // The SX502 creators read the font path from the WPF application, so the numeric XC
        // display (no fonts) is the one converted here.
        private static DispWizardData NewWizardData()
        {
            // InitData supplies the XC numeric defaults. The fields set after it fix the name and
            // path the assertions check, and start with serial mode off and a single-colour
            // display.
            DispWizardData data = new XCNumDispWizardInitializer().InitData();
            data.DisplayName = "Gate";
            data.FullFileName = "/data/Gate.sxd";
            data.ModeCom = false;
            data.ColorMulti = false;
            data.ColorMono = true;
            return data;
        }

        [Fact]
        public void WizardDataOfATcpDisplayBecomesItsDisplayInfo()
        {
            DispWizardData data = NewWizardData();
            data.ModeTcp = true;
            data.IpAdr = "127.0.0.1";
            data.TcpPort = 4001;

            // The TCP flag is expected to select IOMode.TCP, with the address and port in the
            // first TCP entry.
            DisplayInfo info = new DispWizardDataConverter().Convert(data);
            Assert.Equal(DisplayDocType.XCNumDispDoc, info.DisplayDoc);
            Assert.Equal("Gate", info.Name);
            Assert.Equal("/data/Gate.sxd", info.FullFileName);
            Assert.Equal(IOMode.TCP, info.ComInfo.IOMode);
            Assert.Equal("127.0.0.1", info.GetTcpComInfo()[0].IpAdr);
            Assert.Equal(4001, info.GetTcpComInfo()[0].Port);
            // With ColorMono set and ColorMulti cleared, every sub-display is expected in MonoRed.
            Assert.All(info.GetSDispInfo(), s => Assert.Equal(DisplayColorMode.MonoRed, s.ColorMode));
        }

        [Fact]
        public void WizardDataOfASerialDisplayBecomesItsDisplayInfo()
        {
            DispWizardData data = NewWizardData();
            data.ModeCom = true;
            data.ComPort = "COM3";
            data.Baudrate = 19200;

            DisplayInfo info = new DispWizardDataConverter().Convert(data);
            Assert.Equal(IOMode.Serial, info.ComInfo.IOMode);
            Assert.Equal("COM3", info.SerialComInfo.Port);
            Assert.Equal(19200, info.SerialComInfo.BaudRate);
            // each stop bits choice of the properties dialog is one that the serial port takes
            using (var port = new System.IO.Ports.SerialPort())
                foreach (var stopBits in new DisplayPropertiesDataConverter().ToDisplayProperties(info).ComTabData.StopBitsRange)
                    port.StopBits = stopBits.Value;

            // Switching serial mode off again, with TCP never set in this test, must make Convert
            // throw instead of producing a DisplayInfo.
            data.ModeCom = false;
            Assert.Throws<InvalidOperationException>(() => new DispWizardDataConverter().Convert(data));
        }

        [Fact]
        public void RelayCommandSwitchesTheGivenRelays()
        {
            // Each relay index becomes '$Q', the letter 'A' plus the index, then 1 or 0: indexes
            // 0, 7, 2 give A, H, C, and the third index has no entry in the two-element state
            // array.
            var builder = new RelayCmdBuilder();
            // A missing state switches the relay off.
            Assert.Equal("$QA1$QH0$QC0", builder.GetCmd(new[] { 0, 7, 2 }, new[] { true, false }));
            // Index 8 is one past index 7, which the call above accepts, and must throw instead of
            // building a command.
            Assert.Throws<ArgumentOutOfRangeException>(() => builder.GetCmd(new[] { 8 }, new[] { true }));
        }

        [Fact]
        public void OpenFileIsTakenFromTheCommandLine()
        {
            // The command line belongs to the process: a small program calls the parser.
            string dir = Path.Combine(Path.GetTempPath(), "DispManagerTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "OpenFile.exe");
            // The helper loads the assembly named by its first argument, calls the static
            // CmdLineParser.GetOpenFile by reflection and writes the result to standard output, so
            // the parser sees the helper's own command line.
            const string source =
                "class P { static void Main(string[] a) { System.Console.Write(System.Reflection.Assembly.LoadFrom(a[0])" +
                ".GetType(\"DispManager.Components.CmdLineParser\").GetMethod(\"GetOpenFile\").Invoke(null, null)); } }";
            // CodeDom builds the helper as an executable in the fresh temporary folder, and any
            // compile error stops the test here.
            var options = new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = exe };
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(result.Errors.HasErrors);

            // The second argument is one quoted token, "/o /data/Hall.sxd ". The expected output
            // is that path without its trailing space, and the later /o/data/Other.sxd must not
            // replace it.
            Assert.Equal("/data/Hall.sxd", Run(exe, "\"" + typeof(CmdLineParser).Assembly.Location + "\" \"/o /data/Hall.sxd \" /o/data/Other.sxd"));
            // With only the assembly path given, the helper must print nothing.
            Assert.Equal("", Run(exe, "\"" + typeof(CmdLineParser).Assembly.Location + "\""));
            Directory.Delete(dir, true);
        }

        private static string Run(string exe, string args)
        {
            // Standard output can only be redirected with UseShellExecute off. Reading it to the
            // end before WaitForExit keeps a full pipe from blocking the child.
            var start = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
