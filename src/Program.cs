/*
 * Runs the benchmarks chosen on the command line. Each argument selects every entry of the
 * benchmark array whose TestNumber prints as that argument, and these run in array order. Each run
 * prints its result line and then its time in seconds. With no arguments, only a usage line is
 * printed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace bench
{
    /// <summary>
    /// The start, bench [test number ...]: runs every benchmark of each number given, in that order,
    /// and prints its result and time.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Several entries may share one test number; a single argument then runs all of them,
            // one after another.
            DefaultBenchmark[] benchmarks = {
                new BenchmarkEratosthen(0), new BenchmarkEratosthen(1), new BenchmarkEratosthen(2),
                new BenchmarkArbitrage(), new BenchmarkNeedle(), new BenchmarkMemoryCopy(),
                new BenchmarkFormFactor(),
                new BenchmarkQuickSort(12), new BenchmarkQuickSort(13), new BenchmarkQuickSort(14),
                new BenchmarkGC(), new BenchmarkMergeSort(18), new BenchmarkMergeSort(19),
                new BenchmarkAKDTree(20), new BenchmarkAKDTree(21),
                new BenchmarkThread(22), new BenchmarkThread(23)
            };
            if (args.Length == 0) {
                // Distinct keeps a shared number from being listed more than once.
                Console.WriteLine("Usage: bench [test number ...], test numbers: " +
                    String.Join(" ", benchmarks.Select(b => b.TestNumber).Distinct()));
                return;
            }
            foreach (string arg in args) {
                bool known = false;
                foreach (DefaultBenchmark benchmark in benchmarks) {
                    // The number is printed invariantly and compared as exact text, so "01" or
                    // "+1" matches no benchmark.
                    if (benchmark.TestNumber.ToString(CultureInfo.InvariantCulture) != arg) {
                        continue;
                    }
                    known = true;
                    // The stopwatch covers only Test(), not the printing of the result.
                    Stopwatch watch = Stopwatch.StartNew();
                    benchmark.Test();
                    watch.Stop();
                    Console.WriteLine(benchmark.TestResult);
                    Console.WriteLine(String.Format(CultureInfo.InvariantCulture, "Time: {0:f3} sec",
                        watch.Elapsed.TotalSeconds));
                }
                // An unknown argument is reported, and the loop goes on with the next argument.
                if (!known) {
                    Console.WriteLine("Unknown test: " + arg);
                }
            }
        }
    }
}
