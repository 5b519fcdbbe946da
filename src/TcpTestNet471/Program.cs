/*
 * Starts the Windows Forms app with Form1 as its main window.
 */
using System;
using System.Windows.Forms;

namespace TcpTestNet471
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
