/*
 * Checks the add-in's request handling when no driver is present, each test in a fresh empty
 * current directory given by InFolder. One test finds the add-in through MEF as the host does; the
 * rest go straight to RequestDispatcher.HandleRequest through Send. The expected payloads are
 * compared as whole JSON strings, so key order and the casing of each value are part of what is
 * tested.
 */
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Evritra.Vantage.Addin;
using Evritra.VantageService.Utilities.Contract;
using ThinkAPSAddin.Entry;
using Xunit;

namespace ThinkAPSAddin.Tests
{
    public class AddinTests : InFolder
    {
        [Fact]
        public void HostFindsTheAddinThroughMefAndItAnswers()
        {
            // The catalog covers only the add-in's assembly, unlike the host's DirectoryCatalog
            // over its folder, so other assemblies in the output folder cannot add exports.
            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(AddinEntry).Assembly)))
            {
                // Single() fails the test if the assembly exports no IAddin or more than one, the
                // same cases in which the host's GetExportedValue throws.
                IAddin addin = container.GetExportedValues<IAddin>().Single();
                Assert.Equal("ThinkAPSAddin", addin.Name);
                // The progress callback is null, as the host passes it.
                Response response = addin.HandleRequest(new Request { Contract = Contract, Command = "Get-Capability" }, null);
                Assert.Equal(0, response.ErrorCode);
                // Only the start is checked here; the full fallback payload is pinned by the next
                // test.
                Assert.StartsWith("{\"CapabilityList\":", response.Payload);
            }
        }

        [Fact]
        public void UnknownContractOrCommandAnswers404AndNullRequestAnErrorCode()
        {
            // The description joins contract and command with a dash, so "Other" and
            // "Get-Capability" give "Other-Get-Capability is not supported".
            Response response = RequestDispatcher.HandleRequest(new Request { Contract = "Other", Command = "Get-Capability" });
            Assert.Equal(404, response.ErrorCode);
            Assert.Equal("Other-Get-Capability is not supported", response.ErrorDesc);

            // A known contract with an unknown command is also answered with 404.
            response = Send("UnloadAPSDriver");
            Assert.Equal(404, response.ErrorCode);
            Assert.Equal(Contract + "-UnloadAPSDriver is not supported", response.ErrorDesc);

            // A null request must still come back as a response with a nonzero code; which code is
            // not pinned.
            response = RequestDispatcher.HandleRequest(null);
            Assert.NotEqual(0, response.ErrorCode);
        }

        [Fact]
        public void WithoutDriverGetCapabilityAnswersFallbacks()
        {
            // The fallbacks mix "False" with lowercase "false" and report HDD as -99, and the
            // exact string keeps them that way.
            Assert.Equal(
                "{\"CapabilityList\":[{\"key\":\"IsAPSInstalled\",\"value\":\"False\"},{\"key\":\"SensorStatus\",\"value\":\"false\"},"
                + "{\"key\":\"PenAbility\",\"value\":\"false\"},{\"key\":\"TouchAbility\",\"value\":\"false\"},"
                + "{\"key\":\"PSensorAbility\",\"value\":\"false\"},{\"key\":\"HDD\",\"value\":\"-99\"}]}",
                Send("Get-Capability").Payload);
        }

        [Fact]
        public void WithoutDriverGetAPSSettingAnswersTenFallbacksInOrder()
        {
            // Ten entries are expected, in this order.
            Assert.Equal(
                "{\"SettingList\":[{\"key\":\"IsAPSEnabled\",\"value\":\"TRUE\"},{\"key\":\"ManualSensitivitySetting\",\"value\":\"2\"},"
                + "{\"key\":\"SensitivityRange\",\"value\":\"4\"},{\"key\":\"AutoDisable\",\"value\":\"false\"},"
                + "{\"key\":\"SnoozeSetting\",\"value\":\"false\"},{\"key\":\"SnoozeTime\",\"value\":\"60\"},"
                + "{\"key\":\"PenSetting\",\"value\":\"false\"},{\"key\":\"PenDelayTime\",\"value\":\"0\"},"
                + "{\"key\":\"TouchSetting\",\"value\":\"false\"},{\"key\":\"PSensorSetting\",\"value\":\"false\"}]}",
                Send("Get-APSSetting").Payload);
        }

        [Fact]
        public void WithoutDriverSetAPSSettingAnswersErrors()
        {
            // An empty payload fails the whole request with code 3 and no payload, while a
            // well-formed one is answered with code 0 and the error "-2" carried inside the
            // payload.
            Response response = Send("Set-APSSetting", "");
            Assert.Equal(3, response.ErrorCode);
            Assert.Null(response.Payload);

            response = Send("Set-APSSetting", "{\"SettingList\":[{\"Setting\":[{\"key\":\"ManualSensitivitySetting\",\"value\":\"3\"}]}]}");
            Assert.Equal(0, response.ErrorCode);
            Assert.Equal("{\"ErrorCode\":\"-2\"}", response.Payload);
        }
    }
}
