/*
 * Passes the command-line arguments unchanged to Uploader.DoUpload.
 */
namespace VALVANIA.TM.Test
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Uploader.DoUpload(args);
        }
    }
}
