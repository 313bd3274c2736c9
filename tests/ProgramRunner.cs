/*
 * Starts a built program from the test output directory under mono, with optional extra
 * environment variables. It waits for the program to exit and returns its standard output followed
 * by its standard error as one string.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>Starts a built program under mono, as its user does, and returns what it printed.</summary>
    static class ProgramRunner
    {
        public static string Run(string exe, string arguments, params string[] environment)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // environment holds name, value pairs, so the index steps by two.
            for (int i = 0; i < environment.Length; i += 2)
            {
                start.EnvironmentVariables[environment[i]] = environment[i + 1];
            }
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
