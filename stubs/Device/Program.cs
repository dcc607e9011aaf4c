// Stand-in for the phone and its user: reads the device settings (a settings file of key = value
// lines, then --key=value options), starts the app and runs the commands typed on standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = new Dictionary<string, string>();
            string file = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppContext.BaseDirectory, "device.conf");
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file).Where(l => l.Contains('=') && !l.TrimStart().StartsWith("#")))
                    settings[line.Split('=')[0].Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            foreach (string option in args.Where(a => a.StartsWith("--") && a.Contains('=')))
                settings[option.Substring(2, option.IndexOf('=') - 2)] = option.Substring(option.IndexOf('=') + 1);
            Driver.Start(settings);
            for (string line; (line = Console.ReadLine()) != null; )
            {
                if (line.Trim() == "" || line.TrimStart().StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line);
                Driver.Do(line);
            }
        }
    }
}
