/*
 * Writes error messages to standard error, prefixed with "ERROR: ".
 */
using System;

namespace WaDebugTool
{
    public class WaLogger
    {
        public void Error(string message)
        {
            Console.Error.WriteLine("ERROR: " + message);
        }
    }
}
