using System;

namespace MathSupport
{
    /// <summary>
    /// RANMAR, Marsaglia and Zaman's universal generator as revised by F. James (1990): a lagged
    /// Fibonacci sequence (lags 97 and 33, subtraction modulo 1) combined with an arithmetic
    /// sequence, in 24-bit steps held in doubles.
    /// </summary>
    public class RandomJames
    {
        protected double[] u = new double[98];
        protected double c;
        protected double cd;
        protected double cm;
        protected int i97;
        protected int j97;

        /// <summary>
        /// The default seeds ij = 1802, kl = 9373.
        /// </summary>
        public RandomJames()
        {
            int i = (1802 / 177) % 177 + 2;
            int j = 1802 % 177 + 2;
            int k = (9373 / 169) % 178 + 1;
            int l = 9373 % 169;
            for (int ii = 1; ii <= 97; ii++) {
                double s = 0.0;
                double t = 0.5;
                for (int jj = 0; jj < 24; jj++) {
                    int m = (((i * j) % 179) * k) % 179;
                    i = j;
                    j = k;
                    k = m;
                    l = (53 * l + 1) % 169;
                    if ((l * m) % 64 >= 32) {
                        s += t;
                    }
                    t *= 0.5;
                }
                u[ii] = s;
            }
            c = 362436.0 / 16777216.0;
            cd = 7654321.0 / 16777216.0;
            cm = 16777213.0 / 16777216.0;
            i97 = 97;
            j97 = 33;
        }

        /// <summary>
        /// The next number, in [0, 1).
        /// </summary>
        public double UniformNumber()
        {
            double uni = u[i97] - u[j97];
            if (uni < 0.0) {
                uni += 1.0;
            }
            u[i97] = uni;
            if (--i97 == 0) {
                i97 = 97;
            }
            if (--j97 == 0) {
                j97 = 97;
            }
            c -= cd;
            if (c < 0.0) {
                c += cm;
            }
            uni -= c;
            if (uni < 0.0) {
                uni += 1.0;
            }
            return uni;
        }

        public void UniformNumbers(double[] vec)
        {
            for (int i = 0; i < vec.Length; i++) {
                vec[i] = UniformNumber();
            }
        }

        /// <summary>
        /// Approximately normal numbers: each is the sum of rep uniform numbers (mean rep/2, variance
        /// rep/12), shifted and scaled to the given mean and variance.
        /// </summary>
        public void PseudoNormalNumbers(double mean, double variance, int rep, double[] vec)
        {
            double scale = Math.Sqrt(12.0 * variance / rep);
            for (int i = 0; i < vec.Length; i++) {
                double sum = 0.0;
                for (int r = 0; r < rep; r++) {
                    sum += UniformNumber();
                }
                vec[i] = mean + (sum - 0.5 * rep) * scale;
            }
        }
    }
}
