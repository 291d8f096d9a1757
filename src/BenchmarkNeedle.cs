/*
 * Simulates Buffon's needle. A needle of half-length 1 has its centre uniform in [0,2) between
 * lines at 0 and 2, and the sine of a random angle gives its half-extent across the lines; hit
 * counts crossings. For this geometry the ratio tends to 2/π ≈ 0.637.
 */
using System;
using MathSupport;

namespace bench
{
    public class BenchmarkNeedle : DefaultBenchmark
    {
        const int  NEEDLE_MAX = 100000000; 
 
		protected int hit;

        public BenchmarkNeedle() {}

        public override int TestNumber {
            get {
                return 5;
			}
		}

        public override void Test()
		{
			int i;
			double x, y;
			RandomJames random = new RandomJames();
			hit = 0;
            for (i = 0; i < NEEDLE_MAX; i++) {
                x = random.UniformNumber()*2;
                y = Math.Sin(random.UniformNumber()*Math.PI);
				if (x+y >= 2 || x-y < 0) {
  					hit += 1;
				}
			}
		}

        public override String TestResult { 
            get {
                return String.Format(System.Globalization.CultureInfo.InvariantCulture, 
                       "Needle simulation: N = {0}M, ratio = {1}", 
                       NEEDLE_MAX/1000000, (double)hit/NEEDLE_MAX);
			}
		}
	}
 }
