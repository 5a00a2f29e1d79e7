/*
 * Runs TLUploader.exe under Mono as a separate process against a telemetry server process and
 * checks its exit code, console output, the files the server received and the DK_Net log. The
 * constructor writes the registry values the uploader reads and creates a per-test temporary
 * folder, which Dispose deletes. Upload copies the uploader into an app subfolder with a config
 * pointing at a free loopback port, starts the server, waits for its "Listening" line and only
 * then runs the uploader. Both processes use the temporary folder as working directory, so
 * relative names such as configuration.xml and received resolve there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace Zalvodor.Tests
{
    /// <summary>
    /// TLUploader.exe run as a process against the telemetry server stand-in (on a free loopback port,
    /// reached through the TelemetryServiceUrl setting) and the DK_Net stand-in (DKNET_LOG).
    /// </summary>
    [Collection("Telemetry")]
    public class TelemetryUploadTests : IDisposable
    {
        /// <summary>
        /// The key given to the server in the cases expected to authenticate; the theory passes
        /// ANOTHER_KEY instead and expects "Authentication failed." with exit code 1.
        /// </summary>
        private const string ClientKey = "YOUR_SHARED_KEY";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "tl-" + Guid.NewGuid().ToString("N"));
        private readonly string _bin = AppDomain.CurrentDomain.BaseDirectory;

        public TelemetryUploadTests()
        {
            Directory.CreateDirectory(_dir);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Zalvodor Corporation\Zalvodor"))
            {
                key.SetValue("Build", "5.0.100");
                key.SetValue("EditionNumber", 2, RegistryValueKind.DWord);
                key.CreateSubKey("UserSettings").SetValue("DK_NetServiceName", "8256");
                key.Flush();  // Mono writes its registry file late; the uploader process reads it
            }
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void DoUpload_SendsCompressedFileInCheckedBlocksAndHandsConfigurationToDKNet()
        {
            const string configuration = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Configuration><CPUData Interval=\"60\" /></Configuration>";
            byte[] input = new byte[10000];  // three blocks of the server's 4096 bytes
            // The fixed seed makes the input repeatable, and random bytes hardly compress, so the
            // upload stays above the 8192 bytes of two blocks.
            new Random(4).NextBytes(input);
            File.WriteAllBytes(Path.Combine(_dir, "telemetry.xml"), input);

            Assert.Equal(0, Upload(configuration, ClientKey, Path.Combine(_dir, "telemetry.xml"), out string output));

            Assert.Contains("Sending Telemetry data to server.", output);
            // The received file holds raw deflate data, so it is read with DeflateStream despite
            // its .gz name.
            using (DeflateStream received = new DeflateStream(File.OpenRead(Path.Combine(_dir, "received", "telemetry.xml.gz")), CompressionMode.Decompress))
            using (MemoryStream copy = new MemoryStream())
            {
                received.CopyTo(copy);
                Assert.Equal(input, copy.ToArray());
            }
            // The logged size is the configuration's length in UTF-16 bytes: each ASCII character
            // counts two, so a 100-character string logs 200.
            Assert.Equal("request 1\t/localnet/DKService/Telemetry\tTlUploaderConfig-Write\ttext/xml\t" + configuration.Length * 2 + "\n" + configuration + "\n",
                File.ReadAllText(Path.Combine(_dir, "dknet.log")));
        }

        [Theory]
        [InlineData("<Configuration><Schedule Hour=\"3\" /></Configuration>", ClientKey, true, 0, "Server configuration specifies no upload of Telemetry data.")]
        [InlineData("<Configuration><CPUData /></Configuration>", "ANOTHER_KEY", true, 1, "Authentication failed.")]
        [InlineData("<Configuration><DiskData /></Configuration>", ClientKey, false, 1, "File does not exist")]
        public void DoUpload_SendsNothing(string configuration, string serverKey, bool fileExists, int exitCode, string message)
        {
            string file = Path.Combine(_dir, "telemetry.xml");
            if (fileExists) File.WriteAllText(file, "<Data />");

            Assert.Equal(exitCode, Upload(configuration, serverKey, file, out string output));

            Assert.Contains(message, output);
            Assert.Empty(Directory.GetFiles(Path.Combine(_dir, "received")));
        }

        /// <summary>Starts the server stand-in, runs TLUploader.exe with its service URL setting pointing at it, returns the exit code.</summary>
        private int Upload(string configuration, string serverKey, string file, out string output)
        {
            File.WriteAllText(Path.Combine(_dir, "configuration.xml"), configuration);
            // Binding port 0 lets the system pick a free port; the probe is stopped at once so the
            // server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string app = Directory.CreateDirectory(Path.Combine(_dir, "app")).FullName;
            foreach (string name in new[] { "TLUploader.exe", "TelemetryDataCollectionManager.dll" })
                File.Copy(Path.Combine(_bin, name), Path.Combine(app, name));
            XDocument config = XDocument.Load(Path.Combine(_bin, "TLUploader.exe.config"));
            // Single throws unless the config has exactly one TelemetryServiceUrl entry.
            config.Descendants("add").Single(e => (string)e.Attribute("key") == "TelemetryServiceUrl")
                .SetAttributeValue("value", "http://127.0.0.1:" + port + "/telemetry.asmx");
            config.Save(Path.Combine(app, "TLUploader.exe.config"));

            // Arguments are the port, the key the server checks, the configuration file to serve
            // and the folder for received files.
            using (Process server = Mono(Path.Combine(_bin, "TelemetryServer.exe"), port + " " + serverKey + " configuration.xml received"))
            {
                try
                {
                    // Reading this line blocks until the server is listening, so the uploader
                    // cannot connect too early.
                    Assert.StartsWith("Listening", server.StandardOutput.ReadLine());
                    using (Process uploader = Mono(Path.Combine(app, "TLUploader.exe"), "\"" + file + "\" \"\" \"\" \"\" \"\" 0 0 0 MACHINE-1"))
                    {
                        // Standard error is drained in the background while standard output is
                        // read, so neither full pipe can stall the uploader.
                        Task<string> errors = uploader.StandardError.ReadToEndAsync();
                        output = uploader.StandardOutput.ReadToEnd() + errors.Result;
                        uploader.WaitForExit();
                        return uploader.ExitCode;
                    }
                }
                finally
                {
                    // Killing in finally stops the server even when an assertion above fails.
                    server.Kill();
                }
            }
        }

        private Process Mono(string exe, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                WorkingDirectory = _dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The DK_Net process writes its requests to this path, which the test reads back as
            // dknet.log.
            start.EnvironmentVariables["DKNET_LOG"] = Path.Combine(_dir, "dknet.log");
            return Process.Start(start);
        }
    }
}
