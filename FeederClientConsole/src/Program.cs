/*
 * Console entry point that builds a ClientMain and hands control to its Start method.
 */
using System;
using Ralberel.Net.Client.Feeder;

namespace FeederClientConsole
{
    class Program
    {
        [STAThread()]
        static void Main(string[] args)
        {
            ClientMain cm = new ClientMain();
            cm.Start();
        }
    }
}
