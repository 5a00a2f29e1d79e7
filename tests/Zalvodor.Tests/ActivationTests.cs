using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The licence key and activation screens (EnterLicenseKeyViewModel, ActivationViewModel, ActivationStatusViewModel)
    /// on the shared ProductData the MEF container hands out: what they send to the engine (the MRPC stand-in, which
    /// refuses every key and activation code) and how they show its refusals and answers (XML given to RpcCommMgr.CallBack).
    /// The screens are made with new: the container would also compose their IShell import, the WPF shell.
    /// </summary>
    [Collection("Engine")]
    public class ActivationTests : IDisposable
    {
        /// <summary>
        /// These are the message identifiers passed to RpcCommMgr.CallBack, one for each kind of
        /// engine answer the tests play in: activation data, attempt status and product status.
        /// </summary>
        private const uint ID_ACTIVATION_DATA = 0x22E1;
        private const uint ID_ACTIVATION_ATTEMPT_STATUS = 0x22E3;
        private const uint ID_PRODUCT_STATUS = 0x22E5;

        /// <summary>
        /// Expected texts come from the app's own resources, so the assertions do not hard-code any
        /// wording.
        /// </summary>
        private static readonly ResourceManager Texts = new ResourceManager("Zalvodor.Properties.Resources", typeof(ProductData).Assembly);

        /// <summary>
        /// xUnit creates a new instance for each test, so each test logs to its own file and sees
        /// none of another test's calls.
        /// </summary>
        private readonly string _mrpcLog = Path.Combine(Path.GetTempPath(), "ActivationTests-" + Guid.NewGuid().ToString("N") + ".log");
        private readonly ActivationData _activationData;

        public ActivationTests()
        {
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
            // Container.InitializeWithMef composes the entry assembly and a WindowManager (a WPF type Mono cannot
            // load); each test hands the static Container a composition of the exe's ProductData export instead.
            ContainerField().SetValue(null, new CompositionContainer(new TypeCatalog(typeof(ProductData))));
            // Going through Container.Get yields the instance the container shares, which is the
            // same one Dispose later detaches the screens from.
            _activationData = ((ProductData)Container.Get<IProductData>()).ActivationData;
        }

        public void Dispose()
        {
            // The screens made here stay subscribed to this ActivationData; a licence answer of a later test must not
            // reach them (they would ask the missing shell for the next screen).
            typeof(ActivationData).GetField("LicenseUpdated", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_activationData, null);
            // This leaves Container empty, so no later test gets this test's ProductData.
            ContainerField().SetValue(null, null);
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            // Only the automatic-activation theory sets this variable, but it is process-wide, so
            // it is cleared after every test.
            Environment.SetEnvironmentVariable("MRPC_RESULT", null);
            // File.Delete does nothing when no call was logged and the file was never created.
            File.Delete(_mrpcLog);
        }

        private static FieldInfo ContainerField()
        {
            // This reflects on a private field; if that field is renamed, GetField returns null
            // and every test fails in its constructor at SetValue.
            return typeof(Container).GetField("_container", BindingFlags.Static | BindingFlags.NonPublic);
        }

        /// <summary>
        /// The logged calls of one engine entry point (requests made on worker tasks may be logged beside them).
        /// </summary>
        private string[] EngineCalls(string name)
        {
            // With no file yet, no call has been logged, so a missing call shows up as an empty
            // array in the assertion.
            var lines = File.Exists(_mrpcLog) ? File.ReadAllLines(_mrpcLog) : new string[0];
            // Matching the name followed by a tab keeps apart entry points whose names start
            // alike; tabs become '|' so an entry reads name|arg, as in DKRpcSendCdKey|ABCDE….
            return lines.Where(l => l.StartsWith(name + "\t", StringComparison.Ordinal)).Select(l => l.Replace('\t', '|')).ToArray();
        }

        /// <summary>
        /// Records navigation requests in order so tests can assert the sequence of screens;
        /// ShowScreenAfterActivation drops its flag, and CanCloseActivationWindow always answers
        /// false.
        /// </summary>
        private class ActivationShell : IActivationShell
        {
            public readonly List<string> Calls = new List<string>();
            public void ShowActivation() { Calls.Add("ShowActivation"); }
            public void ShowActivationStatus() { Calls.Add("ShowActivationStatus"); }
            public void ShowScreenAfterActivation(bool isCalledFromLicenseProcess) { Calls.Add("ShowScreenAfterActivation"); }
            public bool CanCloseActivationWindow() { return false; }
            public void CloseApplication() { Calls.Add("CloseApplication"); }
        }

        /// <summary>
        /// Takes exactly six segments in key order; passing fewer throws IndexOutOfRangeException.
        /// </summary>
        private static EnterLicenseKeyViewModel KeyScreen(params string[] segments)
        {
            return new EnterLicenseKeyViewModel
            {
                KeySegment1 = segments[0], KeySegment2 = segments[1], KeySegment3 = segments[2],
                KeySegment4 = segments[3], KeySegment5 = segments[4], KeySegment6 = segments[5],
            };
        }

        /// <summary>
        /// Rows: all six segments right; the last one a character too long; the third one short;
        /// the fifth missing.
        /// </summary>
        [Theory]
        [InlineData("ABCDE", "FGHIJ", "KLMNO", "PQRST", "UVWXY", "Z234", true)]
        [InlineData("ABCDE", "FGHIJ", "KLMNO", "PQRST", "UVWXY", "Z2345", false)]
        [InlineData("ABCDE", "FGHIJ", "KLMN", "PQRST", "UVWXY", "Z234", false)]
        [InlineData("ABCDE", "FGHIJ", "KLMNO", "PQRST", null, "Z234", false)]
        public void LicenseKey_IsCompleteWithFiveSegmentsOfFiveAndALastOfFour(string s1, string s2, string s3, string s4, string s5, string s6, bool complete)
        {
            Assert.Equal(complete, KeyScreen(s1, s2, s3, s4, s5, s6).IsKeyComplete);
        }

        [Fact]
        public void LicenseKey_OkSendsTheJoinedKey_AndTheEnginesRefusalIsShown()
        {
            var screen = KeyScreen("ABCDE", "FGHIJ", "KLMNO", "PQRST", "UVWXY", "Z234");
            Assert.Equal(Texts.GetString("License_Status_WaitingForEntry"), screen.StatusMessage);

            screen.OK();

            // The segments are sent as one string with no separators: 5 × 5 + 4 = 29 characters.
            Assert.Equal(new[] { "DKRpcSendCdKey|ABCDEFGHIJKLMNOPQRSTUVWXYZ234" }, EngineCalls("DKRpcSendCdKey"));
            Assert.True(screen.HasKeyFailed);
            Assert.Equal(Texts.GetString("License_Status_KeyFailed"), screen.StatusMessage);
            Assert.Equal(Texts.GetString("LicenseMessage_UnknownError"), screen.InstructionMessage);
        }

        [Theory]
        [InlineData("VerificationError", "LicenseMessage_InvalidKey")]
        [InlineData("UpgradeError", "LicenseMessage_UpgradeError")]
        [InlineData("LicenseNotSet", "LicenseMessage_UpgradeError")]
        public void LicenseKey_EnginesLicenceErrorIsShownAsItsMessage(string productStatus, string message)
        {
            var screen = KeyScreen("ABCDE", "FGHIJ", "KLMNO", "PQRST", "UVWXY", "Z234");

            // No OK is pressed: the screen reacts to the product-status answer on its own, and
            // both UpgradeError and LicenseNotSet lead to the same upgrade message.
            RpcCommMgr.CallBack("", ID_PRODUCT_STATUS, "<LicenseStatus><ProductStatus>" + productStatus + "</ProductStatus></LicenseStatus>");

            Assert.True(screen.HasKeyFailed);
            Assert.Equal(Texts.GetString(message), screen.InstructionMessage);
        }

        [Fact]
        public void ManualActivation_NeedsACode_SendsIt_AndTheRefusalLeadsBackToActivation()
        {
            // One recording shell is shared so that the calls of both screens land in one ordered
            // list.
            var shell = new ActivationShell();
            var activation = new ActivationViewModel { ActivationShell = shell };
            // The status screen is made before the attempt starts and shows its outcome through
            // the shared ActivationData.
            var status = new ActivationStatusViewModel { ActivationShell = shell };

            // Manual activation cannot start until a code has been entered.
            activation.IsManualActivation = true;
            Assert.False(activation.CanActivate);
            activation.ActivationCode = "CODE-42";
            Assert.True(activation.CanActivate);

            activation.StartActivation();

            Assert.Equal(new[] { "DKRpcSendActivationCode|CODE-42" }, EngineCalls("DKRpcSendActivationCode"));
            Assert.Equal(new[] { "ShowActivationStatus" }, shell.Calls);
            Assert.False(status.IsActivating);
            Assert.True(status.ActivationFailed);
            Assert.Equal(Texts.GetString("ActivationStatus_Failure"), status.ActivationStatusMessage);

            // Pressing OK on a failed status leads back to the activation screen, and that call is
            // added after the first one.
            status.OK();
            Assert.Equal(new[] { "ShowActivationStatus", "ShowActivation" }, shell.Calls);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("5")]
        public void AutomaticActivation_AsksTheEngineToActivateNow_AndItsFailureIsShown(string engineRefusal)
        {
            Environment.SetEnvironmentVariable("MRPC_RESULT", engineRefusal);
            var shell = new ActivationShell();
            var activation = new ActivationViewModel { ActivationShell = shell, IsAutomaticActivation = true };
            var status = new ActivationStatusViewModel { ActivationShell = shell };

            activation.StartActivation();

            // Both cases send the same request; only the engine's answer decides the outcome.
            Assert.Equal(new[] { "DKRpcSendActivationUserResponse|true|24" }, EngineCalls("DKRpcSendActivationUserResponse"));
            Assert.Equal(new[] { "ShowActivationStatus" }, shell.Calls);
            if (engineRefusal == null)
            {
                // Accepted request: the attempt runs until the engine answers.
                Assert.True(status.IsActivating);
                Assert.Equal(Texts.GetString("ActivationStatus_InProgress"), status.ActivationStatusMessage);
                // An attempt-status answer ends the running attempt, and the test expects this
                // code to count as a failure.
                RpcCommMgr.CallBack("", ID_ACTIVATION_ATTEMPT_STATUS, "<AttemptStatus><StatusCode>12</StatusCode></AttemptStatus>");
            }
            Assert.False(status.IsActivating);
            Assert.True(status.ActivationFailed);
            Assert.Equal(Texts.GetString("ActivationStatus_Failure"), status.ActivationStatusMessage);
        }

        /// <summary>
        /// Days left are whole days of the hours left with the remainder dropped: 49 hours gives 2
        /// days and 47 gives 1; 0 hours means the grace period is over.
        /// </summary>
        [Theory]
        [InlineData(49, 2, false)]
        [InlineData(47, 1, false)]
        [InlineData(0, 0, true)]
        public void ActivationScreen_ShowsTheDaysLeftFromTheEngine_OrThatTheGracePeriodIsOver(int hoursLeft, int days, bool expired)
        {
            var activation = new ActivationViewModel { ActivationShell = new ActivationShell() };

            RpcCommMgr.CallBack("", ID_ACTIVATION_DATA, "<ActivationData><IsActivationRequired>1</IsActivationRequired><ActivationHoursLeft>" + hoursLeft + "</ActivationHoursLeft></ActivationData>");

            Assert.Equal(expired, activation.IsActivationExpired);
            // The expired text is formatted with the product name; the warning uses the day count,
            // with the singular word only when the count is 1.
            Assert.Equal(expired
                    ? string.Format(Texts.GetString("ActivationViewModel_ExpiredMessage"), "Zalvodor")
                    : string.Format(Texts.GetString("Activation_WarningMessage"), days, Texts.GetString(days == 1 ? "Common_DayLowercase" : "Common_DaysLowercase")),
                activation.DaysUntilActivationExpiresMessageText);
        }
    }
}
