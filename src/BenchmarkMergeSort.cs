/*
 * Sorts doubles on disk with a natural two-way merge sort across four FileOfDouble files. Test
 * writes sortSize random values as sorted buckets into sort3.bin, and initialSplit deals its
 * ascending runs alternately into two files. mergeAndSplit is then called with the file pairs
 * swapping roles each pass; it merges runs pairwise and deals the results into the other two
 * files. The loop ends once a pass leaves one output file with no runs, and checkFile then
 * verifies that the other file is ascending. In every routine a negative value from get is treated
 * as end of file.
 */
using System;
using MathSupport;

namespace bench
{
    public class BenchmarkMergeSort : DefaultBenchmark
    {
		const long SORT_SIZE = 1024 * 8192L;
        const long SORT_SIZE_BIG = 1024 * 65536L;
		const long BUCKET_SIZE = 1024;
        const long BUCKET_SIZE_BIG = 8 * 1024;
 
		protected int order;
		protected long sortSize;
		protected long bucketSize;
		protected long buckets;
        protected bool ok;

        /// <summary>
        /// Order 19 sorts 67108864 values in buckets of 8192; any other order sorts 8388608 values
        /// in buckets of 1024. Both give 8192 buckets.
        /// </summary>
        public BenchmarkMergeSort(int ord)
        {
            if (ord == 19) { 
                sortSize = SORT_SIZE_BIG;
				bucketSize = BUCKET_SIZE_BIG;
			} else { 
				sortSize = SORT_SIZE;
			    bucketSize = BUCKET_SIZE;
			}
			buckets = sortSize/bucketSize;
            order = ord;
		}

        public override int TestNumber {
            get {
                return order;
			}
		}
	
		/// <summary>
		/// Reads from the start and returns true if it reaches end of file without any value
		/// falling below the one before it, false at the first descent.
		/// </summary>
		protected static bool checkFile(FileOfDouble f) 
		{
			double x, y;
			f.seek(0);
			y = f.get();
			do {
				x = y;
				y = f.get();
				if (y < 0) {
					return true;
				}
			} while (y >= x);
			return false;
		}

		/* 
		 * split input file into two subfiles of ascending runs
		 */
		protected static void initialSplit(FileOfDouble from, FileOfDouble to1, 
            FileOfDouble to2, long[] seg)
		{
			double x, y;

			to1.rewrite();
            seg[0] = seg[1] = 0;
            to2.rewrite();
            from.seek(0);
            y = from.get();
            if (y < 0) {
                return;
			}
            // curr picks the output, true for to1; seg counts the runs written to to1 and to2.
            bool curr = true;
            to1.put(y);
            seg[0] = 1;
            while (true) { 
                x = y;
                y = from.get();
                if (y < 0) {
                    break; 
				}
                // A descent starts a new run in the other file. For 1 3 2 5 4 this writes 1 3 4 to
                // to1 and 2 5 to to2, with seg {2,1}. seg counts runs as written, even where
                // adjacent runs in one file join up.
                if (y < x) { 
                    curr^=true;
                    seg[curr?0:1]+=1;
                }
                if (curr) {
                    to1.put(y);
				} else {
                    to2.put(y);
				}
			}
		}

		/* 
		 * merge two files into two subfiles. 
		 */
		protected static void mergeAndSplit(FileOfDouble from1, FileOfDouble from2, 
            FileOfDouble to1, FileOfDouble to2, long[] seg)
		{
            bool curr;
		    double x1, x2, y1, y2;

            to1.rewrite();
            seg[0] = seg[1] = 0;
            to2.rewrite();
            from1.seek(0);
            from2.seek(0);
            // x1 and x2 are the current heads of the two inputs and y1 and y2 the next values;
            // comparing a head with the value after it shows where a run ends.
            x1 = from1.get();
            y1 = from1.get();
            x2 = from2.get();
            y2 = from2.get();
            curr = true;
            seg[0] = 1;
            while (true) { 
                // The smaller head is written. If x1 > y1, that was the last element of run 1, so
                // the rest of file 2's current run is copied after it; the output then switches
                // file and seg counts the new run.
                if (x1 < x2) { 
                    if (curr) {
                        to1.put(x1);
					} else {
                        to2.put(x1);
					}
                    if (x1 > y1) {
                        while (true) { 
                            if (curr) { 
                                to1.put(x2);
							} else { 
                                to2.put(x2);
							}
                            if (y2 < x2) {
                                break; 
							}
                            x2 = y2;
                            y2 = from2.get();
						}
                        // Stops once either input is exhausted; the remaining values are handled
                        // after the loop.
                        if (y1 < 0 || y2 < 0) {
                            break; 
						}
						curr^=true;
                        seg[curr?0:1]+=1;
                        x2 = y2;
                        y2 = from2.get();
					}
                    x1 = y1;
                    y1 = from1.get();
				} else { // x2 <= x1
                    if (curr) {
                        to1.put(x2);
					} else {
                        to2.put(x2);
					}
                    if (x2 > y2) {
                        while (true) { 
                            if (curr) { 
                                to1.put(x1);
							} else {
                                to2.put(x1);
							}
                            if (y1 < x1) {
                                break; 
							}
                            x1 = y1;
                            y1 = from1.get();
						}
                        if (y1 < 0 || y2 < 0) {
                            break; 
						}
						curr^=true;
  						seg[curr?0:1]+=1;
                        x1 = y1;
                        y1 = from1.get();
					}
                    x2 = y2;
                    y2 = from2.get();
				}
			}
            // Each remaining run of file 1 goes to whichever output holds fewer runs.
            while (y1 >= 0) {
                curr = seg[0] < seg[1];
                if (curr) {
                    seg[0]+=1;
                    to1.put(y1);
				} else {
                    seg[1]+=1;
                    to2.put(y1);
				}
				while (true) {
                    x1 = y1;
                    y1 = from1.get();
                    if (x1 > y1) {
                        break;
					}
                    if (curr) {
                        to1.put(y1);
					} else {
                        to2.put(y1);
					}
				}
			}
            // One remaining run of file 2 is copied likewise to the output with fewer runs.
            if (y2 >= 0) {
                curr = seg[0] < seg[1];
                if (curr) {
                    seg[0]+=1;
                    to1.put(y2);
				} else {
                    seg[1]+=1;
                    to2.put(y2);
				}
                while (true) {
                    x2 = y2;
                    y2 = from2.get();
                    if (x2 > y2) {
                        break;
					}
                    if (curr) {
                        to1.put(y2);
					} else {
                        to2.put(y2);
					}
				}
			}
		}


        public override void Test()
        {
            ok = false;
            Console.Write("init: random generator, bucket-sort\r");
            RandomJames random = new RandomJames();
			using (FileOfDouble f1 = new FileOfDouble("sort1.bin", true)) { 
				using (FileOfDouble f2 = new FileOfDouble("sort2.bin", true)) { 
					using (FileOfDouble f3 = new FileOfDouble("sort3.bin", true)) { 
						using (FileOfDouble f4 = new FileOfDouble("sort4.bin", true)) { 
							long[] seg1 = new long[2];
							long[] seg2 = new long[2];

							long i, j;
							// Each bucket is filled with uniform values and sorted in memory
							// before being appended, so f3 starts as a sequence of ascending runs
							// of bucketSize values.
							double[] bucket = new double[(int)bucketSize];
							for (i = 0; i < buckets; i++) { 
								random.UniformNumbers(bucket);
								QuickSortDouble.Sort(bucket, 0, (int)bucketSize);							
								for (j = 0; j < bucketSize; j++) {
									f3.put(bucket[j]);
								}
							}
							initialSplit(f3, f1, f2, seg1);
							// Passes alternate between (f1,f2)→(f3,f4) and back; when one output
							// of a pass holds no runs, the other holds a single run and is
							// checked.
							while (true) { 
								Console.Write("{0,6}{1,6}                         \r",
									seg1[0], seg1[1]);
								if (seg1[1] == 0) {
									ok = checkFile(f1);
									break;
								}
								if (seg1[0] == 0) {
									ok = checkFile(f2);
									break;
								}
								mergeAndSplit(f1, f2, f3, f4, seg2);
								Console.Write("{0,6}{1,6}                         \r",
									seg2[0], seg2[1]);
								if (seg2[1] == 0) {
									ok = checkFile(f3);
									break;
								}
								if (seg2[0] == 0) {
									ok = checkFile(f4);
									break;
								}
								mergeAndSplit(f3, f4, f1, f2, seg1);
							}
						}
					}
				}
			}
			// The using blocks have already closed the files; a failed delete is ignored.
			try { 
				System.IO.File.Delete("sort1.bin");
				System.IO.File.Delete("sort2.bin");
				System.IO.File.Delete("sort3.bin");
				System.IO.File.Delete("sort4.bin");
            } catch (System.IO.IOException) {}
        }

        public override string TestResult {
            get { 
                return String.Format("Merge sort on disk: {0}, file size: {1}MB", 
                       ok ? "OK" : "failed", sortSize>>17);
			}
		}
	}
 }
