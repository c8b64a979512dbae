/*
 * Runs one example chosen by the first command-line argument and returns 0, or prints usage to
 * standard error and returns 1.
 */
using System;

namespace Examples
{
    /// <summary>One short example per library, picked by the first argument.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the name is empty, which matches no case and reaches the usage
            // branch.
            string name = args.Length > 0 ? args[0] : "";
            switch (name)
            {
                case "serialize": SerializeExample.Run(); return 0;
                case "net": NetExample.Run(); return 0;
                case "sync": SyncExample.Run(); return 0;
                case "checkout": CheckoutExample.Run(); return 0;
                case "controls": ControlsExample.Run(); return 0;
                // Names are matched exactly, so case differs fails.
                default:
                    Console.Error.WriteLine("usage: Examples.exe <serialize|net|sync|checkout|controls>");
                    return 1;
            }
        }
    }
}
