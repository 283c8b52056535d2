using System;
using System.Diagnostics;

namespace UtilityClassLibrary
{
    /// <summary>
    /// Logs what goes wrong
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// The program's logger
        /// </summary>
        public static Logger LOGGER = new Logger();

        /// <summary>
        /// Writes the exception to standard error
        /// </summary>
        public void HandleException(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
    }

    /// <summary>
    /// Debug output
    /// </summary>
    public static class QPDebug
    {
        /// <summary>
        /// Writes a line to the trace listeners
        /// </summary>
        public static void WriteLine(string sText)
        {
            Trace.WriteLine(sText);
        }
    }
}
