using System;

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
