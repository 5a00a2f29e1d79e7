/*
 * Runs one telemetry upload driven by command-line arguments. DoUpload builds a Telemetry session
 * and can route it through an HTTP proxy. It reads the build string and edition number from the
 * registry, authenticates with a shared key and fetches the server's XML configuration. That XML
 * is always passed to UpdateConfig, which joins a local DK_Net net, sends it as one request and
 * leaves again. The given file is compressed and uploaded only if the configuration's root element
 * has at least one of seven named children.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using VALVANIA.TM.Test.TMWS;
using System.Xml;
using System.Configuration;

using Microsoft.Win32;

using Log = VALVANIA.TM.Test.Log;

namespace VALVANIA.TM.Test
{
    public class Uploader
    {
       
       /// <summary>
       /// Calls the DK_NetAPI functions in a fixed order: startup, create node, join net, send,
       /// then leave, delete node and cleanup. Only the send depends on a result. The teardown
       /// calls run whatever JoinNet returned, and their results are not checked.
       /// </summary>
       private static void UpdateConfig(string configurationXML)
       {

           Log.Out("Updating Configuration from Telemetry Server: ");

           int res;

           res = DK_NetAPI.DK_NetStartup();

           string str = "0x";

           str += res;
  
           Log.Out(str);

           StringBuilder processName = new StringBuilder("TLUploader/1.0");

           res = DK_NetAPI.CreateNode(processName);

           str = "0x";

           Log.Out("CreateNode");

           str += res;
   
           Log.Out(str);

           StringBuilder netName   = new StringBuilder("DK_Net");
           StringBuilder netLogin  = new StringBuilder("");
           StringBuilder hostName  = new StringBuilder("localhost");
           // The service name comes from the registry, with a fallback described at
           // GetServiceName.
           StringBuilder serviceName = new StringBuilder( GetServiceName() );
           StringBuilder retNetName= new StringBuilder(256);
           StringBuilder retProcessName= new StringBuilder("TLUploader",256);

           res = DK_NetAPI.JoinNet( netName, 
                                    netLogin, 
                                    hostName, 
                                    serviceName, 
                                    retNetName, 
                                    (uint) retNetName.Capacity,
                                    retProcessName, 
                                    (uint) retProcessName.Capacity);

           str = "0x";


           Log.Out("JoinNet");

           str += res;

           Log.Out(str);

           StringBuilder destAction = new StringBuilder("TlUploaderConfig-Write");          
           StringBuilder destination = new StringBuilder("/localnet/DKService/Telemetry");
           

           // The XML is sent as UTF-16 bytes, so msgLen is twice the character count; "<a/>" gives
           // 8 bytes.
           byte[] msg = Encoding.Unicode.GetBytes( configurationXML );

           uint msgLen = (uint)msg.Length;

           // res holds the JoinNet result here; any non-zero value skips the send.
           if (res == 0 )
           {

               Log.Out("Sending Request");

               ulong requestUID;

               res = DK_NetAPI.SendRequest( destination,
                                            destAction, 
                                            new StringBuilder("text/xml"), 
                                            msgLen, 
                                            msg,
                                            out requestUID);

               Log.Out("Request Send Done");



           }

           // Teardown runs in the reverse order of setup.
           res = DK_NetAPI.LeaveNet();

           res = DK_NetAPI.DeleteNode();

           res = DK_NetAPI.DK_NetCleanup();

       }



       /// <summary>
       /// Returns "8256" when the value is absent, and also on any exception. This includes a
       /// missing key, where OpenSubKey returns null and the GetValue call throws.
       /// </summary>
       private static string GetServiceName()
       {

           string ret;

           try
           {
               RegistryKey regSettings = Registry.LocalMachine.OpenSubKey(@"Software\Zalvodor Corporation\Zalvodor\UserSettings");

               string retServiceName = (string)regSettings.GetValue("DK_NetServiceName");

               regSettings.Close();

               if (retServiceName  == null)
               {
                   ret = "8256";
               }
               else
               {
                   ret = retServiceName;
               }


           }
           catch (Exception)
           {

               ret = "8256";

           }

            return ret;           

       }


      /// <summary>
      /// args must hold at least nine entries in the order logged below, or indexing throws
      /// IndexOutOfRangeException.
      /// </summary>
      public static void DoUpload(string [] args)
        {
            // The URL comes from the TelemetryServiceUrl app setting when present, and otherwise
            // from the built-in address.
            Telemetry tl = new Telemetry(ConfigurationManager.AppSettings["TelemetryServiceUrl"] ?? "https://tm.priritix.example/telemetry.asmx");

            string file             = args[0];
            string proxyAddress     = args[1];
            string proxyPort        = args[2];
            string proxyUserName    = args[3];
            string proxyPassword    = args[4];
            // Each flag is true only for the exact string "1"; anything else, including "true", is
            // false.
            bool   proxyBypassLocal = args[5] == "1";
            bool   proxyRequireAuthentication = args[6] == "1";
            bool   proxyUseProxyToConnect = args[7] == "1";
            string MachineId        = args[8];


            // The password is replaced by *** in the log.
            Log.Out("Command line parameters received: "
                         + file + " "
                         + proxyAddress + " "
                         + proxyPort + " "
                         + proxyUserName + " "
                         + "***" + " "
                         + args[5] + " "
                         + args[6] + " "
                         + args[7] + " "
                         + args[8]  );

            Log.Out("Format: fileName proxyAddress ProxyPort ProxyUserName ProxyPassword ProxyBypassLocal ProxyRequireAuthentication ProxyUseProxyToConnect MachineId");


            // Proxy settings apply only when the eighth argument is "1"; otherwise the binding
            // keeps its configured defaults.
            if (proxyUseProxyToConnect)
            {
   				string proxyUri = "http://" + proxyAddress + ":" + proxyPort;
				   
				tl.Proxy.Name = "TMProxy";
				tl.Proxy.ProxyAddress = new Uri(proxyUri);
				tl.Proxy.UseDefaultWebProxy = false;
				tl.Proxy.BypassProxyOnLocal = proxyBypassLocal;
				// Transport security mode requires an https service address.
				tl.Proxy.Security.Mode = BasicHttpSecurityMode.Transport;
				tl.Proxy.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;

				if (proxyRequireAuthentication)
				{
				   tl.Credentials.UserName.UserName = proxyUserName;
				   tl.Credentials.UserName.Password = proxyPassword;
				}
				else
				{
				   // Without proxy authentication, the user name and password are set to empty
				   // strings.
				   tl.Credentials.UserName.UserName = "";
				   tl.Credentials.UserName.Password = "";
				}
            }

            Telemetry.AuthenticationType authenticationType = Telemetry.AuthenticationType.SharedKey;
            string signatureString = "YOUR_SHARED_KEY";
            // Requires this key with a string Build value and an integer EditionNumber value;
            // otherwise the reads or the int cast throw.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\Zalvodor Corporation\Zalvodor");
            int productID = 1;
            string version = (string)regKey.GetValue("Build");
            int edition = (int)regKey.GetValue("EditionNumber");
            


            regKey.Close();

                        
            // Throws ApplicationException on an empty token, which ends the upload before any
            // configuration is read.
            tl.Authenticate(authenticationType, signatureString, MachineId, productID, version, edition);


            string configurationXML = tl.GetConfig();

			Log.Out("Configuration from Telemetry Server: ");
		
			Log.Out(configurationXML);

			XmlDocument doc = new XmlDocument();
  
           // LoadXml throws XmlException if the server returns malformed XML.
           doc.LoadXml( configurationXML );

           XmlNode root = doc.DocumentElement;


           //Determine if there's any data to be gathered/sent from the server configuration
           XmlNode currentChildNode = root.SelectSingleNode("CPUData");
           // Becomes true if any of the seven names is a direct child of the root; deeper elements
           // are not searched.
           bool dataToSend = false;
           if (currentChildNode != null && currentChildNode.Name == "CPUData") {
               dataToSend = true;
           }
           
           currentChildNode = root.SelectSingleNode("DiskIOData");
           if (currentChildNode != null && currentChildNode.Name == "DiskIOData") {
               dataToSend = true;
           }
           currentChildNode = root.SelectSingleNode("ProcessData");
           if (currentChildNode != null && currentChildNode.Name == "ProcessData") {
                dataToSend = true;
           }
           
           currentChildNode = root.SelectSingleNode("FileIOData");
           if (currentChildNode != null && currentChildNode.Name == "FileIOData") {
                dataToSend = true;
           }
           
           currentChildNode = root.SelectSingleNode("DiskHealthData");
           if (currentChildNode != null && currentChildNode.Name == "DiskHealthData") {
                dataToSend = true;
           }

           currentChildNode = root.SelectSingleNode("VolumeData");
           if (currentChildNode != null && currentChildNode.Name == "VolumeData") {
               dataToSend = true;
           }

           currentChildNode = root.SelectSingleNode("DiskData");
           if (currentChildNode != null && currentChildNode.Name == "DiskData") {
               dataToSend = true;
           }           
           
           
           // Runs whether or not there is data to send, and always before the upload.
           UpdateConfig(configurationXML);

            if (dataToSend) {
				Log.Out("Sending Telemetry data to server.");
				// The compressed copy sits beside the input with .gz appended, so data.xml becomes
				// data.xml.gz. Any existing file of that name is overwritten.
				string uploadFileComp = file + ".gz";
				tl.CompressFile(file, uploadFileComp);
				// Sent as CompressedXml with content type 1 and content version 1.
				tl.SendFile(uploadFileComp, Telemetry.EncodingType.CompressedXml, 1, 1);
		   } else {
				Log.Out("Server configuration specifies no upload of Telemetry data.");
		   }
                    
        }
    }
}
