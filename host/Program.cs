using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// Starts the game at its first scene and runs the commands read from stdin, one a line
    /// (see CommandRunner), printing what each prints.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The code saves under the user's documents folder, which .NET finds only if it exists.
            string home = Environment.GetEnvironmentVariable("HOME");
            if (!string.IsNullOrEmpty(home))
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
            var runner = new CommandRunner();
            runner.Start();
            string line;
            while (!runner.Finished && (line = Console.ReadLine()) != null)
            {
                string output = runner.Execute(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            return 0;
        }
    }
}
