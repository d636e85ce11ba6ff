/*
 * STA entry point that hands the command-line arguments to SingleInstanceManager, which keeps one
 * instance running.
 */
using System;
using Microsoft.VisualBasic;

namespace Cat_assistant
{
    public class EntryPoint
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SingleInstanceManager manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }    
}
