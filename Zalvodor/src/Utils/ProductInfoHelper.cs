/*
 * Maps the product name stamped in the assembly attributes to a per-edition record of numeric
 * code, splash image, help file and data folder name. Every public property repeats the lookup
 * through GetInfo, so an unrecognized product name makes each of them throw. The edition flags
 * compare the looked-up code with the constants, and the path properties build on the record's
 * directory name.
 */
using System;
using System.Collections.Generic;

namespace Zalvodor.Utils
{
    //================================================================================
    //      ProductInfoHelper
    //================================================================================

    /// <summary>
    /// A class containing static methods for accessing data to aid in customizing 
    /// product-specific settings.
    /// </summary>
    public static class ProductInfoHelper
    {
        /// <summary>
        /// The edition flags compare against these codes, so each must stay unique for only one
        /// flag to be true.
        /// </summary>
        public const int ZALVODOR_PROD_CODE = 1;
        public const int VLOCITY_GUEST_PROD_CODE = 7;
        public const int VLOCITY_SERVER_PROD_CODE = 9;
        public const int VLOCITY_ENDPOINT_PROD_CODE = 11;

        /// <summary>
        /// The constructor takes its arguments in the order name, code, splash, help, dir, not in
        /// field order; check positions when adding an entry.
        /// </summary>
        class ProductInfo
        {
            //this is the prod code from the build
            public int ProductCode;
            public string SplashScreenFile;
            public string Name;
            public string HelpFile;

            public ProductInfo( string name, int code, string splash, string help, string dir )
            {
                ProductCode = code;
                SplashScreenFile = splash;
                Name = name;
                HelpFile = help;
                ProductDirName = dir;
            }

            //this is the product directory name inside the company data folder
            public string ProductDirName;
        }

        /// <summary>
        /// Keys must equal the assembly's product attribute text exactly, since the dictionary uses
        /// the default case-sensitive string comparer; each key also repeats the record's Name.
        /// </summary>
        static Dictionary<string, ProductInfo> dictProductInfo_ = new Dictionary<string, ProductInfo>()
        {
            {
                "V-locity VM", new ProductInfo("V-locity VM", VLOCITY_GUEST_PROD_CODE, "Images/VlocitySplash.png", "Vlocity.chm", "V-locity")
            },
            {
                "V-locity Server", new ProductInfo("V-locity Server", VLOCITY_SERVER_PROD_CODE, "Images/V-locityServerSplash.png", "VlocityServer.chm", "V-locity Server")
            },
            {
                "V-locity Endpoint", new ProductInfo("V-locity Endpoint", VLOCITY_ENDPOINT_PROD_CODE, "Images/V-locityEndpointSplash.png", "VlocityEndpoint.chm", "V-locity Endpoint")
            },
            {
                "Zalvodor", new ProductInfo("Zalvodor", ZALVODOR_PROD_CODE, "Images/ZalvodorSplash.png", "Zalvodor.chm", "Zalvodor")
            }
        };


        /// <summary>
        /// Looks up AssemblyAttributesHelper.Product and throws a plain Exception when no entry has
        /// that key.
        /// </summary>
        private static ProductInfo GetInfo(string prodName)
        {
            var prod = AssemblyAttributesHelper.Product;
            if( dictProductInfo_.ContainsKey( prod ) )
                return dictProductInfo_[prod];

            throw new Exception( "Product identity mismatch" );
        }

        public static string Product
        {
            get { return GetInfo(AssemblyAttributesHelper.Product).Name; }
        }

        public static int ProductCode
        {
            get {  return GetInfo(AssemblyAttributesHelper.Product).ProductCode;  }
        }

        public static string SplashScreenImage
        {
            get { return GetInfo(AssemblyAttributesHelper.Product).SplashScreenFile; }
        }

        public static string HelpFile
        {
            get { return GetInfo(AssemblyAttributesHelper.Product).HelpFile; }
        }

        /// <summary>
        /// Returns the product's data folder path
        /// (the product directory inside the company data folder)
        /// </summary>
        public static string ProductDataFolder
        {
            // Relative to the company data folder constant, not yet rooted in a system folder.
            get { return System.IO.Path.Combine(AppConstants.COMPANY_DATA_FOLDER, GetInfo(AssemblyAttributesHelper.Product).ProductDirName); }
        }

        public static string LogFilePath
        {
            // Path.Combine drops earlier parts when a later part is rooted, so the result is under
            // the common application data folder only while ProductDataFolder stays relative.
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductDataFolder, AppConstants.LOG_FILE_NAME); }
        }

        public static bool IsVlocityServer
        {
            // Every flag read does a fresh dictionary lookup through ProductCode.
            get { return ProductCode == VLOCITY_SERVER_PROD_CODE; }
        }

        public static bool IsVlocityEndpoint
        {
            get { return ProductCode == VLOCITY_ENDPOINT_PROD_CODE; }
        }

        public static bool IsVlocityGuest
        {
            get { return ProductCode == VLOCITY_GUEST_PROD_CODE; }
        }

        public static bool IsZalvodor
        {
            get { return ProductCode == ZALVODOR_PROD_CODE; }
        }
    }
}
