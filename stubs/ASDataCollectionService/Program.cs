// Stand-in for the AS Data Collection Service program: it collects nothing and only says what it
// is and which port its config file names.

using System;
using System.Configuration;

namespace TeltaTia
{
    internal static class Program
    {
        private static void Main()
        {
            Console.WriteLine("ASDataCollectionService {0}: stand-in for the AS Data Collection Service (collects nothing), port {1}.",
                typeof(Program).Assembly.GetName().Version, ConfigurationManager.AppSettings["Port"]);
        }
    }
}
