// Stand-in for the telemetry web service that TLUploader (VALVANIATMTest) calls: the SOAP 1.1
// operations of 003's TMWS/Reference.cs, served by HttpListener on 127.0.0.1. The real service
// cannot be had here. It accepts only the shared key given on its command line, serves the
// configuration XML from a file, checks each data block's SHA1 and the transfer's final hash
// (SHA1 over the blocks' SHA1s, as Telemetry.SendStream computes it) and writes each received
// file into the output folder.
//
// Usage: mono TelemetryServer.exe PORT SHARED_KEY CONFIGURATION_XML_FILE OUTPUT_FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace TelemetryServer
{
    public class Program
    {
        private const string Ns = "https://tm.priritix.example/telemetry/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const int TransferSize = 4096;

        private class Transfer
        {
            public string FileName;
            public long Size;
            public readonly Dictionary<long, byte[]> Blocks = new Dictionary<long, byte[]>();
        }

        private static readonly HashSet<string> _tokens = new HashSet<string>();
        private static readonly Dictionary<string, Transfer> _transfers = new Dictionary<string, Transfer>();
        private static string _sharedKey, _configFile, _outputFolder;

        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: TelemetryServer.exe PORT SHARED_KEY CONFIGURATION_XML_FILE OUTPUT_FOLDER");
                return 2;
            }
            _sharedKey = args[1];
            _configFile = args[2];
            _outputFolder = args[3];
            Directory.CreateDirectory(_outputFolder);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/telemetry.asmx");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string reply;
                try
                {
                    XmlDocument request = new XmlDocument();
                    request.Load(context.Request.InputStream);
                    XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
                    names.AddNamespace("s", SoapNs);
                    reply = Handle((XmlElement)request.SelectSingleNode("/s:Envelope/s:Body/*", names));
                }
                catch (Exception e)
                {
                    Console.WriteLine("Fault: " + e.Message);
                    context.Response.StatusCode = 500;
                    reply = Envelope(new XElement(XName.Get("Fault", SoapNs),
                        new XElement("faultcode", "s:Server"), new XElement("faultstring", e.Message)));
                }
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static string Handle(XmlElement operation)
        {
            Func<string, string> arg = name => operation[name, Ns]?.InnerText ?? "";
            string op = operation.LocalName;
            switch (op)
            {
                case "Authenticate":
                    string token = "";
                    if (arg("authType") == "SharedKey" && arg("authInfo") == _sharedKey)
                    {
                        token = Guid.NewGuid().ToString("N");
                        _tokens.Add(token);
                    }
                    Console.WriteLine("Authenticate machine " + arg("machineID") + ", product " + arg("productID") + ", version "
                        + arg("version") + ", edition " + arg("edition") + ": " + (token.Length > 0 ? "accepted" : "refused"));
                    return Reply(op, token);
                case "GetServerConfig":
                    return Reply(op, new XElement(XName.Get("TransferSize", Ns), TransferSize));
                case "GetConfiguration":
                    return Reply(op, _tokens.Contains(arg("token")) ? File.ReadAllText(_configFile) : "");
                case "InitTransfer":
                    string id = "";
                    if (_tokens.Contains(arg("token")))
                    {
                        id = Guid.NewGuid().ToString("N");
                        _transfers[id] = new Transfer { FileName = Path.GetFileName(arg("fileName")), Size = long.Parse(arg("fileSize")) };
                        Console.WriteLine("Transfer " + id + ": " + arg("fileName") + ", " + arg("fileSize") + " bytes, " + arg("encodingType"));
                    }
                    return Reply(op, id);
                case "SendData":
                    Transfer transfer;
                    byte[] data = Convert.FromBase64String(arg("data"));
                    bool blockOk = _transfers.TryGetValue(arg("transferID"), out transfer)
                        && Sha1(data).SequenceEqual(Convert.FromBase64String(arg("dataHash")));
                    if (blockOk) transfer.Blocks[long.Parse(arg("transferNumber"))] = data;
                    Console.WriteLine("Block " + arg("transferNumber") + ": " + data.Length + " bytes, " + (blockOk ? "hash checked" : "refused"));
                    return Reply(op, blockOk);
                case "FinishTransfer":
                    return Reply(op, Finish(arg("transferID"), int.Parse(arg("transferCount")), Convert.FromBase64String(arg("streamHash"))));
                default:
                    throw new InvalidOperationException("Unknown operation " + op);
            }
        }

        private static bool Finish(string id, int count, byte[] streamHash)
        {
            Transfer transfer;
            if (!_transfers.TryGetValue(id, out transfer) || transfer.Blocks.Count != count
                || !Enumerable.Range(1, count).All(n => transfer.Blocks.ContainsKey(n)))
            {
                Console.WriteLine("Transfer " + id + " refused: blocks missing");
                return false;
            }
            byte[][] blocks = Enumerable.Range(1, count).Select(n => transfer.Blocks[n]).ToArray();
            byte[] file = blocks.SelectMany(b => b).ToArray();
            if (file.Length != transfer.Size || !Sha1(blocks.SelectMany(Sha1).ToArray()).SequenceEqual(streamHash))
            {
                Console.WriteLine("Transfer " + id + " refused: size or final hash does not match");
                return false;
            }
            string path = Path.Combine(_outputFolder, transfer.FileName);
            File.WriteAllBytes(path, file);
            _transfers.Remove(id);
            Console.WriteLine("Received " + path + " (" + file.Length + " bytes)");
            return true;
        }

        private static byte[] Sha1(byte[] data)
        {
            using (SHA1 sha1 = SHA1.Create()) return sha1.ComputeHash(data);
        }

        private static string Reply(string op, object result)
        {
            return Envelope(new XElement(XName.Get(op + "Response", Ns), new XElement(XName.Get(op + "Result", Ns), result)));
        }

        private static string Envelope(XElement content)
        {
            return new XElement(XName.Get("Envelope", SoapNs), new XAttribute(XNamespace.Xmlns + "s", SoapNs),
                new XElement(XName.Get("Body", SoapNs), content)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
