/*
 * Checks the settings store and its config.xml in the local application data folder. It covers the
 * defaults written on first start, saving and reloading, the address history, broken files, reset
 * with a backup, and the culture list and culture switch. Every test works on the same
 * Config.Current and the same file, so whatever one test saves is visible to the tests that
 * follow.
 */
using System;
using System.IO;
using System.Linq;
using Veltelio.Utility.Configuration;
using Veltelio.Utility.Helper;
using Xunit;

namespace PTZCameraControl.Tests
{
    /// <summary>
    /// The settings layer under local application data, which tests/run.sh points at a temporary
    /// folder. Only this class touches Config, so its first access is the program's first start.
    /// </summary>
    public class ConfigTests
    {
        /// <summary>
        /// Read when the class is first initialised, before any test runs. It therefore keeps the
        /// file as the first start wrote it, even after other tests change it. The call to
        /// configFile here is also the first access to Config.
        /// </summary>
        private static readonly string firstStartFile = File.ReadAllText(configFile());

        private static string configFile()
        {
            return Path.Combine(Config.GetConfigFolderPath(), "config.xml");
        }

        [Fact]
        public void FirstStartWritesTheDefaultsUnderLocalApplicationData()
        {
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Veltelio"),
                Config.GetConfigFolderPath());
            Assert.Contains("<cameraPanSpeed>50</cameraPanSpeed>", firstStartFile);
            Assert.Contains("<cultureInfoName>en-US</cultureInfoName>", firstStartFile);
            Assert.Contains("<cameraNumber>1</cameraNumber>", firstStartFile);
        }

        [Fact]
        public void UpdateThenDeserializeKeepsTheSlotCameraNumberSelects()
        {
            var general = Config.Current.General;
            // CameraNumber is set first so that the per-camera settings that follow go into slot
            // 2, which is what the reload checks.
            general.CameraNumber = 2;
            general.CameraProtocol = "Pelco-D";
            general.CameraPort = "/dev/ttyS1";
            general.CameraConnected = true;
            Config.Current.Update();

            var loaded = Config.Deserialize(configFile()).General;
            Assert.Equal(2, loaded.CameraNumber);
            Assert.Equal("Pelco-D", loaded.Camera2.CameraProtocol);
            Assert.Equal("/dev/ttyS1", loaded.CameraPort);
            Assert.True(loaded.CameraConnected);
            // Slot 1 was never written, so its protocol stays null.
            Assert.Null(loaded.Camera1.CameraProtocol);
            // A camera number of 4 is expected to index past the slots, so the per-camera getter
            // throws.
            loaded.CameraNumber = 4;
            Assert.Throws<IndexOutOfRangeException>(() => loaded.CameraProtocol);
        }

        [Fact]
        public void AddCameraControlAddressKeepsOneOfEach()
        {
            var general = new GeneralConfig();
            general.AddCameraControlAddress("192.168.0.10");
            general.AddCameraControlAddress("cam");
            general.AddCameraControlAddress("192.168.0.10");
            general.AddCameraControlAddress("Cam");
            // Duplicates are dropped using a case-sensitive comparison, and first-insertion order
            // is kept, so "cam" and "Cam" both stay.
            Assert.Equal(new[] { "192.168.0.10", "cam", "Cam" }, general.IPCameraControlHistory);
        }

        [Fact]
        public void DeserializeOfABrokenFileThrows()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<config><general><cameraNumber>");
            // A truncated document is expected to surface as InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Config.Deserialize(path));
            File.Delete(path);
        }

        [Fact]
        public void ResetKeepsABackupAndRestoresTheDefaults()
        {
            // Saving 80 first means the backup that Reset makes must contain it, which tells the
            // backup apart from the defaults.
            Config.Current.General.CameraPanSpeed = 80;
            Config.Current.Update();

            Config.Current.Reset();

            // The wildcard matches every backup in the folder, and only one of them needs to hold
            // 80.
            var backups = Directory.GetFiles(Config.GetConfigFolderPath(), "config.xml_backup*");
            Assert.Contains(backups, b => File.ReadAllText(b).Contains("<cameraPanSpeed>80</cameraPanSpeed>"));
            Assert.Equal(50, Config.Current.General.CameraPanSpeed);
            Assert.Contains("<cameraPanSpeed>50</cameraPanSpeed>", File.ReadAllText(configFile()));
        }

        [Fact]
        public void CultureListIsSortedAndCached()
        {
            var cultures = CultureInfoManager.GetAvailableCultureInfos();
            // The list is expected to hold 17 cultures ordered by display name in the current
            // culture, and a second call must return the very same list object.
            Assert.Equal(17, cultures.Count);
            Assert.Equal(cultures.OrderBy(c => c.DisplayName, StringComparer.CurrentCulture).Select(c => c.Name), cultures.Select(c => c.Name));
            Assert.Contains(cultures, c => c.Name == "de-DE");
            Assert.Same(cultures, CultureInfoManager.GetAvailableCultureInfos());
        }

        [Fact]
        public void SwitchCultureIsStoredSavedAndCurrent()
        {
            var german = CultureInfoManager.GetAvailableCultureInfos().First(c => c.Name == "de-DE");
            CultureInfoManager.SwitchCulture(german);

            Assert.Equal("de-DE", Config.Current.General.CultureInfoName);
            // SwitchCulture is expected to write the file at once, not only change the setting in
            // memory.
            Assert.Contains("<cultureInfoName>de-DE</cultureInfoName>", File.ReadAllText(configFile()));
            Assert.Same(german, CultureInfoManager.GetCurrentCultureInfo());

            // An unknown culture name falls back to the first culture in the sorted list.
            Config.Current.General.CultureInfoName = "xx-XX";
            Assert.Same(CultureInfoManager.GetAvailableCultureInfos()[0], CultureInfoManager.GetCurrentCultureInfo());
        }
    }
}
