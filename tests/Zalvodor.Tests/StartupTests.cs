using System;
using System.IO;
using System.Linq;
using System.Resources;
using DkUserCtrl;
using Xunit;
using Zalvodor.Core;
using Zalvodor.Utils;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The parts of Zalvodor.exe's start that run without WPF. Argument parsing (-Host, -LogLevel) and
    /// CheckConnectionState are private members of App, a System.Windows.Application: Mono has no
    /// PresentationFramework, so App cannot be loaded here. SingleAppHelper.AppAlreadyRunning names
    /// MessageDialog (a WPF Window) in its body, so Mono cannot compile that method either.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void ProductInfo_comes_from_the_assemblys_product_attribute_and_its_splash_image_is_a_resource()
        {
            Assert.Equal("Zalvodor", ProductInfoHelper.Product);
            Assert.True(ProductInfoHelper.IsZalvodor);
            Assert.False(ProductInfoHelper.IsVlocityServer || ProductInfoHelper.IsVlocityEndpoint || ProductInfoHelper.IsVlocityGuest);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Priritix Technologies", "Zalvodor", "V-locityUI.log"),
                         ProductInfoHelper.LogFilePath);

            // SplashScreen looks the image up by its lower-case name in the exe's WPF resources.
            var exe = typeof(ProductInfoHelper).Assembly;
            using (var reader = new ResourceReader(exe.GetManifestResourceStream("Zalvodor.g.resources")))
            {
                var names = reader.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key).ToList();
                Assert.Contains(ProductInfoHelper.SplashScreenImage.ToLowerInvariant(), names);
            }
        }

        [Fact]
        public void IsAdmin_is_false_when_neither_the_group_list_nor_the_process_token_can_be_read()
        {
            // Under Mono WindowsIdentity.Groups throws and advapi32 is absent: both paths fail.
            Assert.False(UserAdminHelper.IsAdmin());
        }

        [Theory]
        [InlineData(@"C:\Temp\", true)]
        [InlineData(@"\Logs", true)]
        [InlineData(@"C:", true)]
        [InlineData(@"C:/Temp", false)]
        [InlineData(@"C:\Te|mp", false)]
        public void File_exclusion_paths_are_validated(string path, bool valid)
        {
            Assert.Equal(valid, ErrorHandler.IsValidFileExclusionPath(path));
        }

        [Fact]
        public void An_email_list_is_split_into_valid_addresses_and_a_bulleted_list_of_invalid_ones()
        {
            string valid, invalid;
            ErrorHandler.ValidateEmailList(" a@b.com; bad ;C@D.ORG;;", out valid, out invalid);

            Assert.Equal("a@b.com;C@D.ORG;", valid);
            Assert.EndsWith("• bad", invalid);
        }
    }

    /// <summary>
    /// The reboot question of the start: ServiceManager asks the engine (MRPC stand-in, which logs to MRPC_LOG)
    /// and takes its answer from RpcCommMgr.CallBack.
    /// </summary>
    [Collection("Engine")]
    public class ServiceManagerTests : IDisposable
    {
        private readonly string _mrpcLog = Path.Combine(Path.GetTempPath(), "ServiceManagerTests-" + Guid.NewGuid().ToString("N") + ".log");

        public ServiceManagerTests()
        {
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            File.Delete(_mrpcLog);
        }

        [Theory]
        [InlineData("<RebootData><RebootRequired>1</RebootRequired></RebootData>", true, 1)]
        [InlineData("<RebootData><RebootRequired>0</RebootRequired></RebootData>", false, 1)]
        [InlineData("<RebootData><Status>5</Status><RebootRequired>1</RebootRequired></RebootData>", false, 0)]
        public void RebootRequired_is_requested_from_the_engine_and_taken_from_its_answer(string answer, bool rebootRequired, int updates)
        {
            var manager = ServiceManager.GetInstance();
            manager.RebootRequired = false;
            int raised = 0;
            UpdateEventHandler handler = (sender, e) => raised++;
            ServiceManager.OnUpdatedRebootData += handler;
            try
            {
                manager.RequestRebootRequiredData();
                RpcCommMgr.CallBack("HOST", 0x2F11, answer);
            }
            finally
            {
                ServiceManager.OnUpdatedRebootData -= handler;
            }

            Assert.Equal(new[] { "DKRpcSendServiceCommand\t" + 0x2F01 }, File.ReadAllLines(_mrpcLog));
            Assert.Equal(rebootRequired, manager.RebootRequired);
            Assert.Equal(updates, raised);
        }
    }
}
