using System;

namespace Melsarex
{
    /// <summary>
    /// Writes time-stamped lines to the console.
    /// </summary>
    public static class Logger
    {
        public static void Log(string text)
        {
            Console.WriteLine("{0:HH:mm:ss.fff} {1}", DateTime.Now, text);
        }
    }
}
