/*
 * xUnit tests for the storage classes, each run in its own temporary folder that the constructor
 * creates and Dispose deletes. They round-trip a DisplayInfo through DisplayInfoStorage. They
 * store display registrations with RegisteredDisplayLoader and reopen them, with a missing file
 * reported through an exception. They round-trip a weekly shift plan through BinaryDataStorage and
 * check that it refuses a file of another type. They check the SXTextLoader multi-page text format
 * byte for byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DispManager.Components.ShiftPlanning;
using DispManager.Components.Storage;
using Xunit;

namespace DispManager.Tests.Components
{
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder. The "N"
        /// format gives 32 hex digits without hyphens.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "DispManagerTests-" + Guid.NewGuid().ToString("N"));

        public StorageTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Deletes recursively, including subfolders such as "plan" that a test creates.
            Directory.Delete(_dir, true);
        }

        private static DisplayInfo NewDisplay(string name)
        {
            // Fills one entry in each nested list, a TCP address, an SX display info and a
            // broadcast id, so a round trip checks those lists as well as plain fields.
            var info = new DisplayInfo { Name = name, DisplayDoc = DisplayDocType.SX502DefaultDoc };
            info.ComInfo.IOMode = IOMode.TCP;
            info.AddTcpComInfo(new TcpComInfo { IpAdr = "127.0.0.1", Port = 8000 });
            info.AddSXDispInfo(new SXDispInfo { LedX = 120, LedY = 16, ColorMode = DisplayColorMode.MonoRed });
            info.GetBroadcastDispIds().Add("Group");
            return info;
        }

        [Fact]
        public void DisplayInfoIsStoredAndLoadedBackUnderItsPath()
        {
            string path = Path.Combine(_dir, "disp.sxd");
            var storage = new DisplayInfoStorage();
            Assert.True(storage.Store(path, NewDisplay("Hall")));

            DisplayInfo read;
            Assert.True(storage.Load(path, out read));
            Assert.Equal("Hall", read.Name);
            // Load sets FullFileName to the path it read from, and Version to DisplayInfo.VERSION.
            Assert.Equal(path, read.FullFileName);
            Assert.Equal(DisplayInfo.VERSION, read.Version);
            Assert.Equal(IOMode.Tcp, read.ComInfo.IOMode);
            Assert.Equal(8000, read.GetTcpComInfo()[0].Port);
            Assert.Equal(DisplayColorMode.MonoRed, read.GetSXDispInfo()[0].ColorMode);
            Assert.Equal(new List<string> { "Group" }, read.GetBroadcastDispIds());

            // A missing file makes Load return false and set the out value to null.
            Assert.False(storage.Load(Path.Combine(_dir, "missing.sxd"), out read));
            Assert.Null(read);
        }

        [Fact]
        public void RegisteredDisplaysAreStoredReloadedAndOpened()
        {
            const string dirName = "DispManagerTests";
            string path = Path.Combine(_dir, "hall.sxd");
            var info = NewDisplay("Hall");
            Assert.True(new DisplayInfoStorage().Store(path, info));

            // Both loaders use the same dirName, so the second one reads what the first stored.
            var loader = new RegisteredDisplayLoader(dirName);
            // The constructor loads registrations stored earlier under this name, as reloaded
            // shows below, so clearing first makes the count independent of earlier runs.
            loader.RegisteredDisplays.Clear();
            Assert.True(loader.RegisterDisplay(info));
            // Registering the same display again is refused and returns false.
            Assert.False(loader.RegisterDisplay(info));
            // Gone points to a file that is never written, to make LoadDisplays fail for it.
            Assert.True(loader.RegisterDisplay(new DisplayInfo { Name = "Gone", FullFileName = Path.Combine(_dir, "gone.sxd") }));
            Assert.True(loader.StoreRegistration());

            var reloaded = new RegisteredDisplayLoader(dirName);
            // Two entries: Hall and Gone, with the refused duplicate not counted.
            Assert.Equal(2, reloaded.RegisteredDisplays.Count);
            Assert.True(reloaded.IsDisplayRegistered(info));

            var opened = new List<string>();
            reloaded.NewDisplay += (s, e) => opened.Add(e.DisplayInfo.Name);
            // LoadDisplays raises NewDisplay for the file that loads, and throws an Exception
            // whose Data["DispPath"] lists the paths that could not be opened.
            Exception ex = Assert.Throws<Exception>(() => reloaded.LoadDisplays());
            Assert.Equal(new List<string> { "Hall" }, opened);
            Assert.Equal(new List<string> { Path.Combine(_dir, "gone.sxd") }, ex.Data["DispPath"]);
        }

        [Fact]
        public void ShiftPlanDaysAreStoredAndLoaded()
        {
            // ShiftPlanStorage keeps this dictionary in a BinaryDataStorage below the product data path.
            var plan = new ShiftPlan(2);
            // Only Monday's first shift is changed: enabled from 6:00 to 14:00 with pause 1
            // disabled.
            ShiftData[] monday = plan.GetShiftData(DayOfWeek.Monday);
            monday[0].Enabled = true;
            monday[0].Begin = ShiftPlan.NormalizeTime(6, 0, 0);
            monday[0].End = ShiftPlan.NormalizeTime(14, 0, 0);
            monday[0].SetPauseEnabled(1, false);
            var days = new Dictionary<DayOfWeek, ShiftData[]>();
            // Adds all seven days, so the stored dictionary has one entry per DayOfWeek.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                days.Add(day, plan.GetShiftData(day));

            // The arguments are folder, name and extension. The test expects Store to succeed
            // although the "plan" subfolder does not exist yet.
            var storage = new BinaryDataStorage<Dictionary<DayOfWeek, ShiftData[]>>(Path.Combine(_dir, "plan"), "Shift", "dat");
            // ErrorMessage serves as the assertion message, so a failing store shows its reason.
            Assert.True(storage.Store(days), storage.ErrorMessage);

            Dictionary<DayOfWeek, ShiftData[]> read;
            Assert.True(storage.Load(out read), storage.ErrorMessage);
            ShiftData shift = read[DayOfWeek.Monday][0];
            Assert.True(shift.Enabled);
            Assert.Equal(14, shift.End.Hour);
            Assert.False(shift.IsPauseEnabled(1));
            // Days left untouched round-trip at the full MaxShiftCount length.
            Assert.Equal(ShiftPlan.MaxShiftCount, read[DayOfWeek.Sunday].Length);
        }

        [Fact]
        public void ShiftPlanLoadRefusesForeignTypes()
        {
            // Named to match the storage below: folder _dir, name "Foreign", extension "dat".
            string path = Path.Combine(_dir, "Foreign.dat");
            using (var stream = new FileStream(path, FileMode.Create))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new System.Collections.ArrayList { 1 });

            var storage = new BinaryDataStorage<Dictionary<DayOfWeek, ShiftData[]>>(_dir, "Foreign", "dat");
            Dictionary<DayOfWeek, ShiftData[]> read;
            // Load refuses a file whose content is an ArrayList instead of the expected
            // dictionary, and names that type in ErrorMessage.
            Assert.False(storage.Load(out read));
            Assert.Contains("ArrayList", storage.ErrorMessage);
        }

        [Fact]
        public void MultiPageTextIsStoredAndLoaded()
        {
            string path = Path.Combine(_dir, "pages.sdt");
            var writer = new SXTextLoader { MultiTextDelimiter = "#", MultiTextEof = "E", MultiTextLF = "|" };
            writer.MultiText = new List<string> { "A|\r\nB", "C" };
            // Writes to a path that does not exist yet; StoreMultiText creates the file.
            Assert.True(writer.StoreMultiText(path));
            // Each page's "\r\n" is dropped while the "|" marker stays, each page ends with "#",
            // pages are joined by "\r\n", and "E" closes the file. So "A|\r\nB" becomes "A|B#",
            // followed by "\r\nC#E".
            Assert.Equal("A|B#\r\nC#E", File.ReadAllText(path));

            var reader = new SXTextLoader { MultiTextDelimiter = "#", MultiTextEof = "E", MultiTextLF = "|" };
            Assert.True(reader.LoadMultiText(path));
            // Loading puts "\r\n" back after each "|", which restores the original pages.
            Assert.Equal(new List<string> { "A|\r\nB", "C" }, reader.MultiText);

            writer.MultiText = new List<string>();
            // An empty list also stores and loads back empty.
            Assert.True(writer.StoreMultiText(path));
            Assert.True(reader.LoadMultiText(path), reader.Err);
            Assert.Empty(reader.MultiText);

            // Ends without the "E" marker and is refused with Err set.
            File.WriteAllText(path, "A#B#");
            Assert.False(reader.LoadMultiText(path));
            Assert.Equal("Invalid file format.", reader.Err);
        }
    }
}
