using System;

namespace Melsarex
{
    static class Program
    {
        /// <summary>
        /// The program's start.
        /// </summary>
        [STAThread]
        static void Main()
        {
        }
    }
}
