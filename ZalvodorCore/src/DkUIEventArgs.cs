/*
 * Event data that carries a numeric command id together with an XML string. Both values can be
 * replaced through their setters after the object is built.
 */
using System;

namespace Zalvodor.Core
{
    public class DkUIEventArgs : EventArgs
    {
        private string cmdXml;
        private uint cmdId;                            

        /// <summary>
        /// Stores both arguments exactly as given, with no check for a null or malformed XML
        /// string.
        /// </summary>
        public DkUIEventArgs(uint Id, string strXML)
        {
            cmdId = Id;
            cmdXml = strXML;
        }

        public string CmdXml
        {
            get
            {
                return cmdXml;
            }            
            set
            {
                cmdXml = value;
            }
        }

        public uint CmdId
        {
            get
            {
                return cmdId;
            }
            
            set
            {
                cmdId = value;
            }
        }
    }
}
