/*
 * Times bulk array copying. Test copies a 16 MB byte array into a second one and back again 100
 * times, 200 copies of 16 MB in all, and TestResult reports the size and the iteration count.
 */
using System;
using MathSupport;

namespace bench
{
    public class BenchmarkMemoryCopy : DefaultBenchmark
    {
        const int  MEM_COPY_MAX = 16*1024*1024; //16 MB
        const int  MEM_COPY_ITER = 100;
 
        public BenchmarkMemoryCopy() {}

        public override int TestNumber {
            get {
                return 6;
			}
		}

        public override void Test()
		{
            byte[] src = new byte[MEM_COPY_MAX];
            byte[] dst = new byte[MEM_COPY_MAX];
            int i = 0; 
			while (i++ < MEM_COPY_ITER) { 
                Array.Copy(src, dst, MEM_COPY_MAX); 
                Array.Copy(dst, src, MEM_COPY_MAX); 
			}
		}

        public override String TestResult {
            get {
                return String.Format("Fast mem-copy: array size = {0} MB, iterations = {1}", 
                       MEM_COPY_MAX >> 20, MEM_COPY_ITER);
			}
		}
	}
 }
