namespace DkUserCtrl
{
    /// <summary>
    /// Proxy server the engine goes through to reach the internet; each field is filled from the element of its name.
    /// </summary>
    public class ProxySettings
    {
        public bool bUseProxy;
        public bool bByPassLocal;
        public bool bRequireAuthentication;
        public string strAddress = string.Empty;
        public string strPort = string.Empty;
        public string strUserName = string.Empty;
        /// <summary>Plain password as typed; only its encrypted form is sent to the engine.</summary>
        public string strPassword = string.Empty;
    }
}
