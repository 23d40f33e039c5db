// Stands in for launching the app on the Android phone: starts it on the headless phone against
// API_URL and reads a person's commands from standard input, one a line.
using System;

namespace VelraTor.Device
{
    internal static class Program
    {
        private static int Main()
        {
            Console.WriteLine("phone: " + Phone.Commands);
            var phone = Phone.Start(Environment.GetEnvironmentVariable("API_URL"), echo: true);
            string line;
            while (!phone.HasQuit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                try { phone.Do(line); }
                catch (InvalidOperationException e) { Console.WriteLine("! " + e.Message); }
            }
            return 0;
        }
    }
}
