using System;

namespace MathSupport
{
    /// <summary>
    /// In-place quicksort of a range of doubles.
    /// </summary>
    public class QuickSortDouble
    {
        /// <summary>
        /// Sorts a[from] .. a[to-1] ascending; the smaller part is sorted by recursion and the larger
        /// one by the loop, so the depth stays logarithmic.
        /// </summary>
        public static void Sort(double[] a, int from, int to)
        {
            int last = to - 1;
            while (from < last) {
                double pivot = a[from + ((last - from) >> 1)];
                int i = from;
                int j = last;
                while (i <= j) {
                    while (a[i] < pivot) {
                        i++;
                    }
                    while (a[j] > pivot) {
                        j--;
                    }
                    if (i <= j) {
                        double t = a[i];
                        a[i++] = a[j];
                        a[j--] = t;
                    }
                }
                if (j - from < last - i) {
                    Sort(a, from, j + 1);
                    from = i;
                } else {
                    Sort(a, i, last + 1);
                    last = j;
                }
            }
        }
    }
}
