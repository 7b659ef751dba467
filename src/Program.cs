using System;
using System.Windows.Forms;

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
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            BaseParticitooForm.m_particitooProperties = ParticitooProperties.Load();
            ElriLin.CreateInstance(ServerForm.ApplicationName);

            ParticitooManager manager = new ParticitooManager();
            manager.Start();
        }
    }
}
