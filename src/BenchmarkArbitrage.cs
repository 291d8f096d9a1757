/*
 * Searches a random 12×12 exchange-rate matrix for the most profitable currency cycle by
 * exhaustive depth-first search. The static constructor allocates the shared arrays once. Test
 * fills the matrix and calls solve for every cycle length from 2 to 11 and every start currency.
 * TestResult prints the best product with its 1-based cycle. All the state is static, so every
 * instance shares it.
 */
using System;
using System.Text;
using System.Globalization;
using MathSupport;

namespace bench
{
    public class BenchmarkArbitrage : DefaultBenchmark
    {
        const int N = 12;
        const double MIN_BOUND = 1.0;

        protected static double[][] m;
        protected static int[]  result;
        protected static bool[] used;
        protected static int    len;
        protected static double best;
        protected static int[]  bestSeq;
        protected static int	bestLen;

		static BenchmarkArbitrage() {
			m = new double[N][];
			result = new int[N];
			used = new bool[N];
			bestSeq = new int[N];
			int i = 0;
			while(i < N) {
			 	m[i++] = new double[N];
			}
		}

        public BenchmarkArbitrage() {}

        public override int TestNumber {
            get {
                return 4;
			}
		}

		/// <summary>
		/// Depth-first step: result[0..i-1] holds the path so far and mul holds its rate product.
		/// At the last position it closes the cycle back to result[0] and keeps the product if it
		/// beats best. For example, with len 3 and the path 0 then 4, each unused k gives
		/// m[0][4]*m[4][k]*m[k][0].
		/// </summary>
		protected void solve(double mul, int i) {
			int j;
			
		    if (i+1 == len) {
				for (j = 0; j < N; j++) {
					if (!used[j]) {
						double x;
						if ((x = mul*m[result[i-1]][j]*m[j][result[0]]) > best) { 
							best = x;
							bestLen = len;
							Array.Copy(result, 0, bestSeq, 0, i);
							bestSeq[i] = j;
						}
					}
				}
			} else {
				for (j = 0; j < N; j++) {
					if (!used[j]) {
						used[j] = true;
						result[i] = j; 
						solve(mul*m[result[i-1]][j], i+1);
						used[j] = false;
					}
				}
			}
		}

		public override void Test()
		{
			int i;
		    RandomJames random = new RandomJames();
			for (i = 0; i < N; i++) {
				// Each row of m gets pseudo-normal numbers from the generator.
				random.PseudoNormalNumbers(MIN_BOUND, 0.05, 5, m[i]);
			}
			i = 0;
			while(i < N) {
				used[i++] = false;
			}
			// best starts at 1.0, so only cycles that gain are recorded; bestLen stays 0 when none
			// does.
			best = MIN_BOUND;
			bestLen = 0;
			for (len = 2; len < N; len++) { 
				for (i = 0; i < N; i++) {
					used[i] = true;
					result[0] = i;
					solve(MIN_BOUND, 1);
					used[i] = false;
				}
			}			
		}

        public override String TestResult {
            get {
                if (bestLen <= 0) { 
                    return "No arbitrage sequence exists!";
                }
                StringBuilder buf = new StringBuilder("Arbitrage profit: ");
                buf.AppendFormat(CultureInfo.InstalledUICulture, "{0:f3}", best);
                buf.Append(", seq: ");
                for (int i = 0; i < bestLen; i++) { 
                    buf.Append(bestSeq[i]+1);
                    buf.Append(' ');
				}        
                // The start currency is repeated at the end to show the closed cycle.
                buf.Append(bestSeq[0]+1);
                return buf.ToString();
            }
		}
    }
}
