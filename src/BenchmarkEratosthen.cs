/*
 * Finds the 5555555-th prime with a sieve of Eratosthenes over values up to 100000000. The
 * constructor argument picks one of three bit containers: MathSupport.BitMask by default,
 * BitMask32 for 1, or System.Collections.BitArray for 2. Each branch runs the same loop and leaves
 * the answer in prime, which TestResult reports with a note naming the variant.
 */
using System;

namespace bench
{
	public class BenchmarkEratosthen : DefaultBenchmark
	{
	    const int  PRIME_ORDER = 5555555;
	    const int  PRIME_ASSERT = 100000000;

		protected int prime;
		protected int alt;

        public BenchmarkEratosthen(int _alt = 0) {
            alt = _alt;
			prime = 0;
		}

        public override int TestNumber {
            get {
                return 1;
			}
		}
	
		public override void Test()
		{
 	        // Any alt other than 1 or 2 takes the default branch, including the constructor's
 	        // default of 0.
 	        switch (alt) {
			default:
			{
	            MathSupport.BitMask bits = new MathSupport.BitMask();
	            bits.assertSpace(2);
	            bits.assertSpace(PRIME_ASSERT);
	            int count = 0;
	            prime = 1;

	            // prime walks upward from 2. An unmarked value is prime, so it and all its
	            // multiples up to PRIME_ASSERT are marked and the count goes up. For example, 2
	            // marks 2, 4, 6 and so on, 3 is still clear, and 4 is skipped. The loop stops with
	            // prime equal to the PRIME_ORDER-th prime.
	            while (true) {
	                prime += 1;
	                if (!bits.getUnsafe(prime)) {
	                    int j = prime;
	                    do {
	                        bits.setUnsafe(j, true);
	                        j += prime; 
						} while (j <= PRIME_ASSERT);
	                    if (++count >= PRIME_ORDER) {
	                        break;
						}
					}
				}	
	            return;		
			}
			case 1:
			{
	            MathSupport.BitMask32 bits32 = new MathSupport.BitMask32();
	            bits32.assertSpace(2);
	            bits32.assertSpace(PRIME_ASSERT);
	            int count32 = 0;
	            prime = 1;

	            while (true) {
	                prime += 1;
	                if (!bits32.getUnsafe(prime)) {
	                    int j = prime;
	                    do {
	                        bits32.setUnsafe(j, true);
	                        j += prime; 
						} while (j <= PRIME_ASSERT);
	                    if (++count32 >= PRIME_ORDER) {
	                        break;
						}
					}
				}	
	            return;		
			}
			case 2:
			{
	            // Sized PRIME_ASSERT+1 so that index PRIME_ASSERT, the highest one marked, is in
	            // range.
	            System.Collections.BitArray bits_ = new System.Collections.BitArray(PRIME_ASSERT+1);
	            int count_ = 0;
	            prime = 1;

	            while (true) {
	                prime += 1;
	                if (!bits_.Get(prime)) {
	                    int j = prime;
	                    do {
	                        bits_.Set(j, true);
	                        j += prime; 
						} while (j <= PRIME_ASSERT);
	                    if (++count_ >= PRIME_ORDER) {
	                        break;
						}
					}
				}	
	            return;
			}
			}
        }

        public override String TestResult {
            get {
				string note = "";
				if (alt == 1)
					note = " (32b)";
				if (alt == 2)
					note = " (BitArray)";
 
				return "The " + PRIME_ORDER + "-th prime number is: " + prime + note;
			}
		}
	}
 }
