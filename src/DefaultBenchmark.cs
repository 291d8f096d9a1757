using System;

namespace bench
{
    /// <summary>
    /// Base of every numbered benchmark: its test number, the measured work and the line it prints.
    /// </summary>
    public abstract class DefaultBenchmark
    {
        public abstract int TestNumber { get; }

        public abstract void Test();

        public abstract string TestResult { get; }
    }
}
