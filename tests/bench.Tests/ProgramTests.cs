/*
 * Runs Program.Main and returns what it printed, by pointing Console.Out at a StringWriter.
 * Console.Out is shared by the whole process, so the assembly attribute turns off parallel tests;
 * otherwise two captures at once would mix their output.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace bench.Tests
{
    /// <summary>
    /// The runner, through Program.Main and what it prints.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Runs Program.Main with the arguments and returns what it printed.
        /// </summary>
        public static string Run(params string[] args)
        {
            TextWriter saved = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                Program.Main(args);
            } finally {
                // Restoring in finally leaves the console intact even if Main throws.
                Console.SetOut(saved);
            }
            return output.ToString();
        }

        [Fact]
        public void NoArgumentPrintsUsageWithTheTestNumbers()
        {
            string output = Run();
            // Each number appears once, in the order of the benchmark array.
            Assert.Contains("1 4 5 6 7 12 13 14 15 18 19 20 21 22 23", output);
            Assert.DoesNotContain("Time:", output);
        }

        [Fact]
        public void UnknownTestIsReportedAndTheNextOneRuns()
        {
            // The anchored pattern allows exactly three lines: the report for 99, then the full
            // output of test 6.
            string output = Run("99", "6");
            Assert.Matches(@"^Unknown test: 99\r?\nFast mem-copy: array size = 16 MB, iterations = 100\r?\n" +
                @"Time: \d+\.\d{3} sec\r?\n$", output);
        }
    }
}
