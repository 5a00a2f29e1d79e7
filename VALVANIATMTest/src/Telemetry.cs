/*
 * Wraps the generated SOAP client in a session that must be authenticated before use. Authenticate
 * stores the token returned by the service and the server's block size, and GetConfig and
 * SendStream both read that shared state. SendFile and SendXml turn a file or a string into a
 * stream and pass it to SendStream. SendStream opens a transfer, uploads fixed-size blocks each
 * with its SHA-1 hash, and closes the transfer with a hash built over those block hashes.
 * CompressFile stands apart and only writes a deflated copy of a file to disk.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using System.Runtime.InteropServices;
using VALVANIA.TM.Test.TMWS;
using System.Xml;


namespace VALVANIA.TM.Test
{
    public class Telemetry
    {
        /// <summary>
        /// One client instance serves every call; its endpoint is set once in the constructor.
        /// </summary>
        private TelemetrySoapClient _ws;
        /// <summary>
        /// Bytes per uploaded block; zero until Authenticate has run.
        /// </summary>
        private int _transferSize;
        #region Constants

        /// <summary>
        /// Values mirror the generated AuthType, so a cast passes the same integer to the service.
        /// </summary>
        public enum AuthenticationType
        {
            Licensing = AuthType.Licensing,
            SharedKey = AuthType.SharedKey
        }

        /// <summary>
        /// Mirrors the service enum value for value; only Binary has a different name from its
        /// counterpart BinaryData.
        /// </summary>
        public enum EncodingType
        {
            Text = VALVANIA.TM.Test.TMWS.EncodingType.Text,
            Xml = VALVANIA.TM.Test.TMWS.EncodingType.Xml,
            CompressedXml = VALVANIA.TM.Test.TMWS.EncodingType.CompressedXml,
            Binary = VALVANIA.TM.Test.TMWS.EncodingType.BinaryData,
            CompressedBinary = VALVANIA.TM.Test.TMWS.EncodingType.CompressedBinary
        }
        #endregion

        #region Properties

        /// <summary>
        /// Casts the endpoint's binding, so this throws InvalidCastException if the configured
        /// binding is not a BasicHttpBinding.
        /// </summary>
        public BasicHttpBinding Proxy { get { return (BasicHttpBinding)_ws.Endpoint.Binding; } }
        public ClientCredentials Credentials { get { return _ws.ClientCredentials; } }

        #endregion

        #region Private Class Members

        /// <summary>
        /// Empty means not authenticated; SendStream checks this before opening any transfer.
        /// </summary>
        private string _token = String.Empty;

        #endregion

        #region Constructors & Initialization

        /// <summary>
        /// A null URL keeps the endpoint address from the client's configuration.
        /// </summary>
        public Telemetry(string serviceUrl)
        {
          _ws = new TelemetrySoapClient();
          if (serviceUrl != null) _ws.Endpoint.Address = new EndpointAddress(serviceUrl);
        }

        public Telemetry() : this(null)
        {}

        /// <summary>
        /// Must be called first, because it sets the token and block size that the other calls use;
        /// authInfo is masked in the log message.
        /// </summary>
        public void Authenticate(AuthenticationType authType, string authInfo, string machineID, int productID, string version, int edition)
        {
			string str;
			
			str = "Attempting to authenticate with: \n";
			str += "   AuthenticationType = " + AuthenticationType.SharedKey.ToString();
			str += "\n   authInfo = ***";
			str += "\n   machineID = " + machineID;
			str += "\n   productID = " + productID.ToString();
			str += "\n   version = " + version;
			str += "\n   edition = " + edition.ToString() + "\n";
			Log.Out(str);
			
      // An empty token counts as failure and stops before the server config is fetched.
      _token = _ws.Authenticate((AuthType)authType, authInfo, machineID, productID, version, edition);
      if (_token.Length == 0)
      {
        throw new ApplicationException("Authentication failed.");
      }
			Log.Out("Authentication succeeded.\n");
      // A TransferSize of zero falls back to 8192 bytes.
      _transferSize = _ws.GetServerConfig().TransferSize;
      if (_transferSize == 0)
        _transferSize = 8 * 1024;  // if no value, read and send 8K at a time
        }

        #endregion

        #region Public Methods
				
		/// <summary>
		/// Sends whatever token is held, so it expects Authenticate to have succeeded.
		/// </summary>
		public string GetConfig()
        {
            return _ws.GetConfiguration(_token);
        } 

        public void CompressFile(string srcFileName, string dstFileName)
        {
            // Checked up front so a missing source raises ApplicationException; the destination is
            // created or overwritten.
            if (!File.Exists(srcFileName))
                throw new ApplicationException("File does not exist");

            using (FileStream fileStream = new FileStream(srcFileName, FileMode.Open))
            {
                using (FileStream destStream = File.Create(dstFileName))
                {
                    // The streams nest so the DeflateStream is disposed first and flushes its
                    // final compressed block into the file before the file closes.
                    using (DeflateStream dStream = new DeflateStream(destStream, CompressionMode.Compress))
                    {
                        fileStream.CopyTo(dStream);
                    }
                }
            }
        }
                	
        public void SendFile(string filePath, EncodingType fileType, int contentType, int contentVersion)
        {
            // Only the name part of the path is sent to the service as the transfer's file name.
            string fileName = Path.GetFileName(filePath);
            if (!File.Exists(filePath))
                throw new ApplicationException("File does not exist");
            
            using (FileStream input = new FileStream(filePath, FileMode.Open))
            {
                SendStream(input, fileName, fileType, contentType, contentVersion);
            }
        }
				
		/// <summary>
		/// Writes the string with StreamWriter's default UTF-8 encoding and rewinds to position 0
		/// so readers start at the first byte. The writer is not disposed, because disposing it
		/// would also close the returned stream.
		/// </summary>
		private Stream GetStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
				
		public void SendXml(string xml, string fileName, int contentType, int contentVersion)
        {            
            Stream stream = null;
            try
            {
                stream = GetStreamFromString(xml);
                SendStream(stream, fileName, EncodingType.Xml, contentType, contentVersion);
            }
            finally
            {
                // On success SendStream's reader has already disposed the stream; closing again is
                // harmless and also covers failures before the reader exists.
                if (stream != null) stream.Close();
            }
        }
				
        /// <summary>
        /// Requires a stream with a known Length, which is sent to InitTransfer before any data.
        /// </summary>
        public void SendStream(Stream stream, string fileName, EncodingType fileType, int contentType, int contentVersion)
        {
            byte[] transferData;
            int transferSize = _transferSize;   // get transfer size from server config
            int xferNumber = 0;
            int retries = 4;
            SHA1CryptoServiceProvider blockHash = new SHA1CryptoServiceProvider();
            SHA1CryptoServiceProvider streamHash = new SHA1CryptoServiceProvider();

            if (_token.Length == 0)
            {
                throw new ApplicationException("Authentication failed.");
            }

            // An empty transfer ID aborts before any block is sent.
            string tID = _ws.InitTransfer(_token, (VALVANIA.TM.Test.TMWS.EncodingType)fileType, contentType, contentVersion, fileName, stream.Length);
            if (tID.Length == 0)
            {
                throw new ApplicationException("Data transfer failed.");
            }
            

            using (BinaryReader uploadReader = new BinaryReader(stream))
            {
                do
                {
                    // ReadBytes returns fewer than transferSize bytes only at the end of the
                    // stream.
                    transferData = uploadReader.ReadBytes(transferSize);
                    byte[] dataHash = blockHash.ComputeHash(transferData);
                    // A short block is the last one, so it finishes the stream hash, while full
                    // blocks feed it incrementally. With 8192-byte blocks, 20000 bytes go as 8192,
                    // 8192 and 3616, which makes three transfers. 16384 bytes go as two full
                    // blocks plus an empty third block whose hash closes the stream hash.
                    if (transferData.Length != transferSize)
                    {
                        streamHash.TransformFinalBlock(dataHash, 0, dataHash.Length);
                    }
                    else
                    {
                        streamHash.TransformBlock(dataHash, 0, dataHash.Length, null, 0);
                    }

                    // Block numbers start at 1, and the final value is the block count passed to
                    // FinishTransfer.
                    xferNumber++;
                    // Makes up to four attempts per block, pausing one second after each false
                    // result; after the last attempt the loop moves on to the next block.
                    for(int i = 0; i < retries; i++)
                    {
                        if (_ws.SendData(tID, transferData, xferNumber, dataHash))
                            break;
                        else
                            Thread.Sleep(1000);
                    }
                } while (transferData.Length == transferSize);
            }

            // streamHash.Hash is SHA-1 over the concatenated block hashes, not over the raw data.
            if (!_ws.FinishTransfer(tID, xferNumber, streamHash.Hash))
            {
                throw new ApplicationException("Data Transfer Failed");
            }

        }


        #endregion

    }
}
