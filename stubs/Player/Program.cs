// Part of the host: runs the game on the engine stand-in with commands from a script file or standard input.
using System;
using System.IO;

namespace SnakePlayer
{
    static class Program
    {
        static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var options = HostOptions.Parse(args);
            if (options == null) { Console.Error.WriteLine(HostOptions.Usage); return 2; }
            Host.Boot(options);
            using (TextReader input = options.script != null ? File.OpenText(options.script) : Console.In)
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    if (!Host.Run(line)) break;
            }
            return 0;
        }
    }
}
