using System;
using System.IO;
using FXSharpConvert;

namespace Example
{
    /// <summary>
    /// The host's part: Example.exe job.json [licence]. Runs the job and prints every result JSON
    /// that the callback receives, one a line.
    /// </summary>
    internal static class Program
    {
        private static readonly object Sync = new object();

        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example.exe job.json [licence]");
                return 2;
            }

            string strLicense = args.Length > 1 ? args[1] : "";
            DocumentConvert convert = new DocumentConvert(File.ReadAllText(args[0]), strLicense, result =>
            {
                lock (Sync)
                {
                    Console.WriteLine(result);
                }
            });
            convert.Convert();
            return 0;
        }
    }
}
