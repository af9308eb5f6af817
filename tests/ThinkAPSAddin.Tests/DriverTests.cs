/*
 * Runs the add-in against the driver file copied into each test's folder, with the device state
 * kept in aps-device.txt in the current directory. Tests seed that file line by line, send
 * requests, then check the returned codes, the file's lines or what Get-APSSetting and
 * Get-Capability report. Set builds the SettingList payload from key and value pairs, and
 * GetSettings and GetCapabilities turn the answers into dictionaries through the payload types'
 * FromJson.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evritra.VantageService.Utilities.Contract;
using ThinkAPSAddin.Entry;
using ThinkAPSAddin.PayloadTypes;
using Xunit;

namespace ThinkAPSAddin.Tests
{
    /// <summary>Runs each test with the driver stand-in in an empty current directory, so with a fresh state file.</summary>
    public class DriverTests : InFolder
    {
        private const string Driver = "\\Sensor64.dll";
        /// <summary>
        /// A relative name, so it resolves in the test's own folder and each test starts with no
        /// state file unless it writes one.
        /// </summary>
        private const string StateFile = "aps-device.txt";

        public DriverTests()
        {
            // Copies the driver from beside the test assembly before each test runs.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(DriverTests).Assembly.Location), Driver), Path.Combine(Folder, Driver));
        }

        /// <summary>
        /// Arguments alternate key and value and are not escaped; an odd count runs past the array.
        /// ("SnoozeTime", "180") gives
        /// {"SettingList":[{"Setting":[{"key":"SnoozeTime","value":"180"}]}]}. Only the payload is
        /// returned, so the outer ErrorCode goes unchecked.
        /// </summary>
        private static string Set(string command, params string[] keysAndValues)
        {
            var settings = new List<string>();
            for (int i = 0; i < keysAndValues.Length; i += 2)
                settings.Add("{\"key\":\"" + keysAndValues[i] + "\",\"value\":\"" + keysAndValues[i + 1] + "\"}");
            return Send(command, "{\"SettingList\":[{\"Setting\":[" + string.Join(",", settings) + "]}]}").Payload;
        }

        private static Dictionary<string, string> GetSettings()
        {
            // ToDictionary throws on a repeated key, so a duplicate setting in the answer fails
            // the test.
            return APSSettingsResponse.FromJson(Send("Get-APSSetting").Payload).SettingList.ToDictionary(s => s.Key, s => s.Value);
        }

        private static Dictionary<string, string> GetCapabilities()
        {
            return CapabilityResponse.FromJson(Send("Get-Capability").Payload).CapabilityList.ToDictionary(c => c.Key, c => c.Value);
        }

        [Fact]
        public void GetCapabilityAnswersTheDeviceState()
        {
            // protection on, no fault, pen, no touch, proximity, two rotating disks
            File.WriteAllLines(StateFile, new[] { "1", "0", "1", "0", "1", "2" });
            // The six lines are read by position: the sixth, "2", comes back as HDD "2", and the
            // flags come back capitalized.
            Assert.Equal(
                new Dictionary<string, string> { { "IsAPSInstalled", "True" }, { "SensorStatus", "True" }, { "PenAbility", "True" },
                    { "TouchAbility", "False" }, { "PSensorAbility", "True" }, { "HDD", "2" } },
                GetCapabilities());
        }

        [Fact]
        public void SetAPSSettingWritesAllNineSettingsThatGetAPSSettingReadsBack()
        {
            // SensitivityRange is not written yet reads back as 4; booleans return as "True", and
            // IsAPSEnabled as "FALSE".
            Assert.Equal("{\"ErrorCode\":\"0\"}", Set("Set-APSSetting",
                "IsAPSEnabled", "False", "ManualSensitivitySetting", "3", "AutoDisable", "true", "SnoozeSetting", "true", "SnoozeTime", "2",
                "PenSetting", "true", "PenDelayTime", "10", "TouchSetting", "true", "PSensorSetting", "true"));
            Assert.Equal(
                new Dictionary<string, string> { { "IsAPSEnabled", "FALSE" }, { "ManualSensitivitySetting", "3" }, { "SensitivityRange", "4" },
                    { "AutoDisable", "True" }, { "SnoozeSetting", "True" }, { "SnoozeTime", "2" }, { "PenSetting", "True" },
                    { "PenDelayTime", "10" }, { "TouchSetting", "True" }, { "PSensorSetting", "True" } },
                GetSettings());
        }

        [Fact]
        public void SendSnoozeCommandStartsASnoozeOfTheGivenSeconds()
        {
            // 180 seconds is read back as SnoozeTime "3", the same span counted in minutes.
            Assert.Equal("{\"ErrorCode\":\"0\"}", Set("Send-SnoozeCommand", "SnoozeTime", "180"));
            // A snooze leaves the line "1 snoozing" in the state file.
            Assert.Contains("1 snoozing", File.ReadAllLines(StateFile));
            Assert.Equal("3", GetSettings()["SnoozeTime"]);
            // A value that is not a number gives -1 even when a valid entry follows it.
            Assert.Equal("{\"ErrorCode\":\"-1\"}", Set("Send-SnoozeCommand", "SnoozeTime", "soon", "SnoozeTime", "180"));
        }

        [Fact]
        public void SetAPSSettingAnswersMinusOneForAValueThatIsNotABooleanEvenWhenALaterSettingSucceeds()
        {
            // The bad IsAPSEnabled leaves its earlier "TRUE", yet the later sensitivity is still
            // applied, so a failure does not stop the remaining settings.
            Assert.Equal("{\"ErrorCode\":\"-1\"}", Set("Set-APSSetting", "IsAPSEnabled", "maybe", "ManualSensitivitySetting", "3"));
            Dictionary<string, string> settings = GetSettings();
            Assert.Equal("TRUE", settings["IsAPSEnabled"]);
            Assert.Equal("3", settings["ManualSensitivitySetting"]);
        }

        [Theory]
        [InlineData("9", "SENSOR_NONE")]
        [InlineData("10", "SENSOR_BROKEN")]
        public void AMissingOrBrokenSensorIsReportedAsNotWorking(string fault, string state)
        {
            // Only two lines are written; fault 9 or 10 replaces IsAPSEnabled with the state name
            // and marks the sensor as not working.
            File.WriteAllLines(StateFile, new[] { "1", fault });
            Assert.Equal(state, GetSettings()["IsAPSEnabled"]);
            Assert.Equal("False", GetCapabilities()["SensorStatus"]);
        }
    }
}
