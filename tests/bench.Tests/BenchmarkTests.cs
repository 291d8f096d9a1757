/*
 * Runs single test numbers through ProgramTests.Run, which captures everything Main prints. Each
 * test finds the result line with a regular expression and checks the numbers in it against fixed
 * values or ranges.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace bench.Tests
{
    /// <summary>
    /// One run a job through Program.Main, checking the result line it prints.
    /// </summary>
    public class BenchmarkTests
    {
        /// <summary>
        /// Returns each capture group of the match as a double, skipping group 0, the whole match.
        /// A comma is turned into a point first, so "0,637" and "0.637" both give 0.637. A failed
        /// match reports the whole output.
        /// </summary>
        static double[] Numbers(string output, string pattern)
        {
            Match m = Regex.Match(output, pattern);
            Assert.True(m.Success, output);
            return m.Groups.Cast<Group>().Skip(1)
                .Select(g => double.Parse(g.Value.Replace(',', '.'), CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void SieveFindsThePrimeWithEachContainer()
        {
            string output = ProgramTests.Run("1");
            // Carriage returns are removed so that the plain line, which ends right after the
            // number, matches under either line ending. The other two lines carry a suffix and
            // need no such step.
            Assert.Contains("The 5555555-th prime number is: 96210113\n", output.Replace("\r", ""));
            Assert.Contains("The 5555555-th prime number is: 96210113 (32b)", output);
            Assert.Contains("The 5555555-th prime number is: 96210113 (BitArray)", output);
        }

        [Fact]
        public void ArbitrageFindsAProfitableCycleOfDistinctCurrencies()
        {
            string output = ProgramTests.Run("4");
            // The profit must have exactly three decimals, and the sequence is a list of integers
            // separated by spaces.
            Match m = Regex.Match(output, @"Arbitrage profit: (\d+[.,]\d{3}), seq: ([\d ]+)");
            Assert.True(m.Success, output);
            Assert.True(double.Parse(m.Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture) > 1.0);
            int[] seq = m.Groups[2].Value.Trim().Split(' ').Select(int.Parse).ToArray();
            Assert.True(seq.Length >= 3, output);
            // The sequence must close on itself, and no index may repeat before the end. For "2 5
            // 7 2", the first equals the last and the first three are three distinct values.
            Assert.Equal(seq[0], seq[seq.Length - 1]);
            Assert.Equal(seq.Length - 1, seq.Take(seq.Length - 1).Distinct().Count());
        }

        [Fact]
        public void NeedleRatioApproachesTwoOverPi()
        {
            double[] r = Numbers(ProgramTests.Run("5"), @"Needle simulation: N = 100M, ratio = ([\d.]+)");
            // 2/π is about 0.6366, so the ratio must lie within about 0.6356 to 0.6376.
            Assert.InRange(r[0], 2 / Math.PI - 0.001, 2 / Math.PI + 0.001);
        }

        [Fact]
        public void FormFactorsOfFacingSquaresAreEstimated()
        {
            double[] f = Numbers(ProgramTests.Run("7"), @"Form-factor: iter = 50M, Ffull = ([\d.]+), Fhalf = ([\d.]+)");
            // Each estimate must lie within 0.001 of its expected value.
            Assert.InRange(f[0], 0.1998 - 0.001, 0.1998 + 0.001);
            Assert.InRange(f[1], 0.0686 - 0.001, 0.0686 + 0.001);
        }

        [Fact]
        public void QuickSortSortsInMemory()
        {
            Assert.Contains("Quick-sort in virtual memory: OK, double[8M]", ProgramTests.Run("12"));
        }

        [Fact]
        public void AllocationChurnReportsItsTotalAndPeak()
        {
            double[] g = Numbers(ProgramTests.Run("15"), @"Garbage collection test in \d+MB \((\d+)MB, max (\d+)KB\)");
            // Both captured figures, the total in MB and the maximum in KB, must be above zero.
            Assert.True(g[0] > 0 && g[1] > 0);
        }

        [Fact]
        public void MergeSortOnDiskSortsAndRemovesItsFiles()
        {
            Assert.Contains("Merge sort on disk: OK, file size: 64MB", ProgramTests.Run("18"));
            // After the run, none of sort1.bin to sort4.bin may remain in the working directory.
            for (int i = 1; i <= 4; i++) {
                Assert.False(File.Exists("sort" + i + ".bin"));
            }
        }

        [Fact]
        public void KDTreeOnDiskRunsAndRemovesItsFile()
        {
            string output = ProgramTests.Run("20");
            Assert.Contains("Adaptive K-D tree on disk: operations: 150k", output);
            double[] s = Numbers(output, @"Block reads: \d+k, writes: \d+k, flushes: \d+k, leaf nodes: (\d+), hits: (\d+)");
            // The captured leaf-node count and cache-hit count must both be above zero.
            Assert.True(s[0] > 0 && s[1] > 0);
            Assert.False(File.Exists("akd-tree.bin"));
        }

        [Fact]
        public void ParallelDigestMatchesTheExpectedOne()
        {
            string output = ProgramTests.Run("23");
            // The output must hold both the OK verdict and this exact 40-hex-digit digest.
            Assert.Contains("result = OK", output);
            Assert.Contains("c4f3f6510a3d765a16ac37b901e91b39d8b41e85", output);
        }
    }
}
