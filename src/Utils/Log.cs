/*
 * Appends a timestamp line and a message to error.log in the application's base directory as
 * UTF-8, creating the file when it is missing.
 */
using System;
using System.Text;

namespace PeltaVio.Utils
{
    public class Log
    {
        public static void log(string logMessage)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = baseDirectory + "error.log";
            System.IO.StreamWriter sr = new System.IO.StreamWriter(fileName, true, Encoding.UTF8);
            sr.WriteLine(DateTime.Now);
            sr.WriteLine(logMessage);
            sr.Close();
        }
    }
}
