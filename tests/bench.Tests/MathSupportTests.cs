/*
 * Checks the MathSupport classes directly, one class per test. Each test drives the class through
 * the cases its rules depend on: word boundaries, block boundaries, range limits and a cache small
 * enough to force evictions.
 */
using System;
using System.IO;
using MathSupport;
using Xunit;

namespace bench.Tests
{
    /// <summary>
    /// The rules of the MathSupport classes that the jobs rest on.
    /// </summary>
    public class MathSupportTests
    {
        [Fact]
        public void RandomJamesGivesThePublishedSequence()
        {
            RandomJames random = new RandomJames();
            // After 20000 draws, the next six values, scaled by 2^24 and rounded, must equal the
            // listed integers. Every step of the generator works in multiples of 2^-24, so each
            // scaled value is a whole number.
            for (int i = 0; i < 20000; i++) {
                random.UniformNumber();
            }
            int[] expected = { 6533892, 14220222, 7275067, 6172232, 8354498, 10633180 };
            foreach (int e in expected) {
                Assert.Equal(e, (int)Math.Round(random.UniformNumber() * 16777216.0));
            }
        }

        [Fact]
        public void BitMasksKeepBitsAcrossWordsAndGrowth()
        {
            BitMask bits = new BitMask();
            BitMask32 bits32 = new BitMask32();
            // With assertSpace(64) there are (64 >> 6) + 1 = 2 words, so bits 63 and 64 fall on
            // either side of the word boundary. The same holds for bits 31 and 32 at 32 bits per
            // word.
            bits.assertSpace(64);
            bits32.assertSpace(32);
            bits.setUnsafe(63, true);
            bits.setUnsafe(64, true);
            bits32.setUnsafe(31, true);
            bits32.setUnsafe(32, true);
            // Clearing the bit just set must leave its neighbour across the boundary untouched.
            bits.setUnsafe(64, false);
            bits32.setUnsafe(32, false);
            // Growing to 16 and 32 words must keep the bits already set.
            bits.assertSpace(1000);
            bits32.assertSpace(1000);
            Assert.True(bits.getUnsafe(63));
            Assert.False(bits.getUnsafe(64));
            Assert.False(bits.getUnsafe(62));
            Assert.True(bits32.getUnsafe(31));
            Assert.False(bits32.getUnsafe(32));
            Assert.False(bits32.getUnsafe(30));
        }

        [Fact]
        public void QuickSortSortsOnlyItsRange()
        {
            double[] a = { 9, 5, 3, 5, 1, 3, 5, 0, 2, -1 };
            // The upper bound is exclusive, so only a[1] to a[8] are sorted. The 9 at a[0] and the
            // -1 at a[9] stay where they are, and the duplicate 3s and 5s all survive.
            QuickSortDouble.Sort(a, 1, 9);
            Assert.Equal(new double[] { 9, 0, 1, 2, 3, 3, 5, 5, 5, -1 }, a);
        }

        [Fact]
        public void FileOfDoubleReadsWritesSeeksAndRewrites()
        {
            string name = Path.GetTempFileName();
            using (FileOfDouble f = new FileOfDouble(name, true)) {
                // The 20000 values span three blocks of 8192. Each later seek moves to a different
                // block, so a changed block must be written back before another block is loaded.
                for (int i = 0; i < 20000; i++) {
                    f.put(i);
                }
                f.seek(12345);
                Assert.Equal(12345.0, f.get());
                f.seek(3);
                f.put(0.5);
                f.seek(19999);
                Assert.Equal(19999.0, f.get());
                // A get at the end of the file returns -1.0 rather than throwing.
                Assert.True(f.get() < 0);
            }
            using (FileOfDouble f = new FileOfDouble(name, false)) {
                // Reopening takes the length, 20000 values, from the file. Value 3 holds the 0.5
                // written over it, while value 4 keeps its original 4.
                Assert.Equal(0.0, f.get());
                f.seek(3);
                Assert.Equal(0.5, f.get());
                Assert.Equal(4.0, f.get());
                f.rewrite();
                Assert.True(f.get() < 0);
            }
            // rewrite() empties the file on disk itself, not only the buffer.
            Assert.Equal(0, new FileInfo(name).Length);
            File.Delete(name);
        }

        [Fact]
        public void KDTreeFindsItsPointsThroughASmallCache()
        {
            string name = Path.GetTempFileName();
            // The root splits at x = 500, and only four blocks fit in the cache, so inserting
            // points forces evictions with write-back.
            AKDTree tree = new AKDTree(name, 500, 4);
            RandomJames random = new RandomJames();
            int[] xs = new int[3000];
            int[] ys = new int[3000];
            for (int i = 0; i < xs.Length; i++) {
                xs[i] = (int)(random.UniformNumber() * 1000);
                // y takes only 20 values, so points pile up on that axis and some draws repeat;
                // repeated points must be stored once.
                ys[i] = (int)(random.UniformNumber() * 20);
                tree.insert(xs[i], ys[i]);
            }
            int[] stat = new int[6];
            tree.getStat(stat);
            for (int i = 0; i < xs.Length; i++) {
                tree.insert(xs[i], ys[i]);
            }
            int[] again = new int[6];
            tree.getStat(again);
            // Inserting the same points again must add no leaves.
            Assert.Equal(stat[4], again[4]);
            for (int i = 0; i < xs.Length; i++) {
                Assert.True(tree.search(xs[i], ys[i]));
            }
            // x = 1000, x = -1 and y = 20 lie outside the ranges drawn, so none of these points
            // can be stored.
            Assert.False(tree.search(1000, 0));
            Assert.False(tree.search(-1, 5));
            Assert.False(tree.search(500, 20));
            tree.getStat(stat);
            // There are two leaves at the start and each split adds one, so more than four leaves
            // means at least three splits.
            Assert.True(stat[0] > 0 && stat[1] > 0 && stat[2] > 0 && stat[4] > 4);
            // close() writes the changed cached blocks and releases the file, which allows the
            // delete.
            tree.close();
            File.Delete(name);
        }
    }
}
