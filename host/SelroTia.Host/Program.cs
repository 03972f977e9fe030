/*
 * Registers PlatformInfo for IPlatformInfo, takes an optional first argument as the WWWWrapper
 * base URL, then runs App on the console device over standard input and output.
 */
using System;
using SelroTia.Utils;
using Xamarin.Forms;

namespace SelroTia.Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            DependencyService.Register<IPlatformInfo, PlatformInfo>();
            if (args.Length > 0)
            {
                WWWWrapper.BaseUrl = args[0];
            }
            ConsoleDevice.Run(() => new App(), Console.In, Console.Out);
        }
    }
}
