using System;
using Microsoft.Win32;
using V_locity;
using Xunit;

namespace Zalvodor.Tests
{
    public class VlocityLauncherTests
    {
        private const string Root = @"HKEY_LOCAL_MACHINE\SOFTWARE\Priritix Technologies\V-locity";

        [Fact]
        public void GetUIPort_ReadsAgentUIPortFromRegistry()
        {
            Registry.SetValue(Root, "AgentUIPort", 24680, RegistryValueKind.DWord);
            try
            {
                Assert.Equal("24680", new VService().GetUIPort());
            }
            finally
            {
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Priritix Technologies\V-locity", true).DeleteValue("AgentUIPort");
            }
            Assert.Equal("13569", new VService().GetUIPort());
        }
    }
}
