/*
 * Estimates by Monte Carlo the fraction of cosine-distributed rays from a unit square that reach a
 * parallel unit square one unit above it. It does the same for the quarter [0,0.5)² and the
 * quarter above it. Test accumulates the counters and TestResult divides them.
 */
using System;
using MathSupport;

namespace bench
{
    public class BenchmarkFormFactor : DefaultBenchmark
    {
        const int  FF_ITER = 50000000;
 
		protected int fullHits;
		protected int halfCount;
		protected int halfHits;

        public BenchmarkFormFactor() {}

        public override int TestNumber {
            get {
                return 7;
			}
		}

        public override void Test()
		{
			fullHits = halfCount = halfHits = 0;
		
            double x1, y1, nx, ny, z, nx1, ny1, len;
            int i;

            RandomJames random = new RandomJames();

            for (i = 0; i < FF_ITER; i++)
            {
                 x1 = random.UniformNumber();
                 y1 = random.UniformNumber();
                 // Starting points in the lower-left quarter are counted separately as the
                 // denominator of Fhalf.
                 bool isHalf = (x1 < 0.5) && (y1 < 0.5);
                 if (isHalf) {
                    halfCount++;
				}
				 // Rejection sampling picks a point uniformly in the unit disk; lifting it by z =
				 // sqrt(1-len) gives a cosine-weighted direction on the hemisphere.
				 do {
					 nx = random.UniformNumber()*2-1;
                     ny = random.UniformNumber()*2-1;
                     len = nx*nx + ny*ny;
				} while(len >= 1);
                 z = Math.Sqrt(1-len);
                 // Near-horizontal directions are skipped. The ray meets the plane at height 1 at
                 // offset (nx,ny)/z; for example, nx=0.6 and ny=0 give z=0.8 and a shift of 0.75
                 // in x.
                 if (z > 0.01) {
					 len = 1/z;
                     nx1 = x1 + len*nx;
                     ny1 = y1 + len*ny;
                     if ((nx1 >= 0) & (ny1 >= 0) & (nx1 < 1) & (ny1 < 1)) {
						 fullHits++;
                         if (isHalf && (nx1 < 0.5) && (ny1 < 0.5) ) {
							 halfHits++;
						 }
					 }
				}
			}
		}

        public override String TestResult {
            get {
                return String.Format(System.Globalization.CultureInfo.InvariantCulture, 
                       "Form-factor: iter = {0}M, Ffull = {1}, Fhalf = {2}",
                       FF_ITER/1000000, 
                       (double)fullHits/FF_ITER, 
                       (double)halfHits/halfCount);
			}
		}
	}
}
