/*
 * Writes each message as one line on the console.
 */
namespace VALVANIA.TM.Test
{
    public class Log
    {
        public static void Out(string str)
        {
            System.Console.WriteLine(str);
        }
   }
}
