/*
 * Sorts a large array of uniform random doubles in memory with QuickSortDouble and then verifies
 * the order; ok becomes true only if no element is greater than the one after it.
 */
using System;
using MathSupport;

namespace bench
{
    public class BenchmarkQuickSort : DefaultBenchmark
    {
		static readonly int[] size = { 1024*8192, 2*1024*16384, 8*1024*16384 };

        protected bool ok;
        protected int order;

        public BenchmarkQuickSort(int ord) 
        {
            // The order is clamped to 12..14 and selects size[order-12], which is 8M, 32M or 128M
            // doubles; TestResult reports this via >>20.
            if (ord < 12) ord = 12; 
            if (ord > 14) ord = 14;
            order = ord;
            ok = false;
		}

        public override int TestNumber {
            get {
                return order;
			}
		}
	
		public override void Test()
		{
            ok = false;
			int len = size[order-12];
            double[] arr = new double[len];
            RandomJames random = new RandomJames();
            int i = 0;
			while (i < len) {
				arr[i++] = random.UniformNumber();
			}
            QuickSortDouble.Sort(arr, 0, len);
            i = 0;
			while (i < len-1) {
				if (arr[i] > arr[i+1]) {
					return;
				}
				i++;
			}
			ok = true;
        }

        public override string TestResult { 
            get {
                return String.Format(
                   "Quick-sort in virtual memory: {0}, double[{1}M]", 
			       ok ? "OK" : "failed", size[order-12]>>20);
			}
		}
	}
 }
