using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using V_locity;
using Xunit;

namespace Zalvodor.Tests
{
    [Collection("Registry")]
    public class VlocityLauncherTests
    {
        private const string Key = @"SOFTWARE\Priritix Technologies\V-locity";

        private static void DeletePort()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(Key, true))
                key?.DeleteValue("AgentUIPort", false);
        }

        [Fact]
        public void Launcher_OpensWebUiAtThePortFromTheRegistry()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(Key))
            {
                key.SetValue("AgentUIPort", 24680, RegistryValueKind.DWord);
                key.Flush(); // Mono's registry is a file: the launcher reads it in another process
            }
            // Mono has no working URL opener here: it runs the URL as a program found on PATH,
            // so a script at PATH/http:/localhost:24680 records that the launcher opened that URL.
            string bin = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string marker = Path.Combine(bin, "opened");
            Directory.CreateDirectory(Path.Combine(bin, "http:"));
            string opener = Path.Combine(bin, "http:", "localhost:24680");
            File.WriteAllText(opener, "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x '" + opener + "'").WaitForExit();
            try
            {
                var info = new ProcessStartInfo("mono", "\"" + typeof(VService).Assembly.Location + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                info.EnvironmentVariables["PATH"] = bin + ":" + info.EnvironmentVariables["PATH"];
                using (var launcher = Process.Start(info))
                {
                    string output = launcher.StandardOutput.ReadToEnd();
                    launcher.WaitForExit();
                    Assert.Contains("Attempting to start service : V-locity", output);
                }
                // The launcher does not wait for the opener it starts.
                for (int i = 0; i < 100 && !File.Exists(marker); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.True(File.Exists(marker), "http://localhost:24680 was not opened");
            }
            finally
            {
                DeletePort();
                Directory.Delete(bin, true);
            }
        }

        [Fact]
        public void GetUIPort_Is13569WhenTheValueIsAbsent()
        {
            DeletePort();
            Assert.Equal("13569", new VService().GetUIPort());
        }
    }
}
