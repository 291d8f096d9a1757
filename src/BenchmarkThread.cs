/*
 * Runs a producer-consumer pipeline that generates pseudo-random data blocks and hashes them with
 * SHA1 on a pool of worker threads. It then checks the XOR of all the digests against a stored
 * expected value. oneRun starts the workers and queues one generation task per block through the
 * shared ring buffer tasks; a worker turns each into a digest task and puts it back for any worker
 * to take. Two semaphores coordinate this: avail counts queued tasks and queue counts free slots.
 * Because XOR does not depend on order, the combined digest does not depend on thread scheduling.
 */
using System;
using System.Threading;
using System.Text;
using System.Globalization;
using MathSupport;

namespace bench
{
    public class BenchmarkThread : DefaultBenchmark
	{
    	protected class WorkerTask {
			public int type;
			public int seed;
	        public byte[] data;
		}

    	protected class WorkerData {
	        public Thread       t;
			public byte[]       digest = new byte[20];
	        public SHA1         sha = new SHA1();
		}

        protected static readonly byte[] OK_DIGEST = { 179,128, 152, 38, 62, 116, 155, 
                    116, 175, 106, 54, 182, 237, 29, 92, 221, 105, 189, 63, 87 };
        protected static readonly byte[] OK_DIGEST2 = { 196,243, 246, 81, 10, 61, 118, 
                    90, 22, 172, 55, 185, 1, 233, 27, 57, 216, 180, 30, 133 };

		protected int  order;
		protected int dataSize;
	    protected int dataFiles;
	    const int DATA_SIZE = 1024*1024;
	    const int DATA_FILES = 4000;
	    const int QUEUE_SIZE = 64;
		const int  MAX_THREADS = 16;
		const int THREADS_23 = 2;

        protected bool ok;
        protected byte[] totalDigest;
        protected byte[] okDigest;
        protected Semaphore avail; // number of entries in task queue
		/// <summary>
		/// Workers check it after each wake-up; it is cleared before the final releases of avail so
		/// that woken workers exit.
		/// </summary>
		protected volatile bool running;
		/// <summary>
		/// Counts free slots. A slot is released only when a digest task finishes, so a block holds
		/// its slot through both stages.
		/// </summary>
		protected Semaphore queue; 
        protected WorkerTask[] tasks;
	    /// <summary>
	    /// Ring-buffer indices that wrap at QUEUE_SIZE, guarded by the lock on tasks.
	    /// </summary>
	    protected int putPtr;
	    protected int getPtr;
	    protected WorkerData[] workers;

		protected void WorkerRun(Object data)
		{
	        WorkerData worker = (WorkerData)data;
			while (true) { 
				avail.WaitOne();
				if (!running) {
					break;
				}
				WorkerTask t = getTask();
				// A generation task reuses its slot: it is put back as a digest task and avail is
				// released again without touching queue.
				if (t.type == 0) { // random data block generation task
					int value = t.seed;
					int i = 0;
					t.data = new byte[dataSize];
					while (i < dataSize) {
						// Bytes come from bit 19 upward of a linear congruential sequence started
						// at the task's seed, so each block depends only on that seed.
						t.data[i++] = (byte)(value >> 19);
						value = value*149 + 10007;
					}
					t.type = 1; // mark as message digest task
					putTask(t);
					avail.Release();
				} else { // message digest task
	                worker.sha.init();
	                worker.sha.update(t.data);
	                setResult(worker.sha.finish());
					queue.Release();
				}
			}
		}

        public BenchmarkThread(int ord) 
        {
            order = ord;
			totalDigest = new byte[20];
			// Order 22 hashes 4000 blocks of 1 MB; any other order hashes 32768000 blocks of 128
			// bytes and checks a second expected digest.
			if (order == 22) {
				dataSize = DATA_SIZE;
				dataFiles = DATA_FILES;
				okDigest = OK_DIGEST;
			} else { 
				dataSize = 128;
				dataFiles = 32*1024*1000;
				okDigest = OK_DIGEST2;
			}
		}

        public override int TestNumber {
            get {
                return order;
			}
		}

		protected  void putTask(WorkerTask task)
		{
			lock (tasks) { 
				tasks[putPtr++] = task;
				if (putPtr >= QUEUE_SIZE) {
					putPtr = 0;
				}
			}
		}

		protected WorkerTask getTask()
		{	
			lock (tasks) { 
				WorkerTask t = tasks[getPtr];
				tasks[getPtr++] = null;
				if (getPtr >= QUEUE_SIZE) {
					getPtr = 0;
				}
				return t;
			}
		}

		protected void setResult(byte[] digest)
		{
			// Workers finish concurrently, so the XOR into the shared total runs under a lock.
			lock (totalDigest) { 
				for (int i = 0; i < totalDigest.Length; i++) {
					totalDigest[i] ^= digest[i];
				}
			}
		}
        
		protected long oneRun(int threads)
		{
			long start = DateTime.Now.Ticks;
			running = true;
            // reset global totalDigest
            for (int i = 0; i < totalDigest.Length; i++) {
                totalDigest[i] = 0;
			}
            avail = new Semaphore(0, QUEUE_SIZE+1);
            tasks = new WorkerTask[QUEUE_SIZE];
            queue = new Semaphore(QUEUE_SIZE, QUEUE_SIZE+1);

	        workers = new WorkerData[threads];
	        for (int i = 0; i < threads; i++) {
				workers[i] = new WorkerData();
                workers[i].t = new Thread(WorkerRun);
				workers[i].t.Start(workers[i]);
			}
	    
	        RandomJames random = new RandomJames();

			// Each new block first waits for a free slot, so at most QUEUE_SIZE blocks are in
			// flight.
			for (int i = 0; i < dataFiles; i++) {
				queue.WaitOne();
				WorkerTask t = new WorkerTask();
				t.type = 0; // task for block generation
				t.seed = (int)(random.UniformNumber()*Int32.MaxValue);
				putTask(t);
				avail.Release();
			}
			// Getting all QUEUE_SIZE slots back means every digest task has finished.
			for (int i = 0; i < QUEUE_SIZE; i++) {
				queue.WaitOne();
			}
			running = false;
			// One avail release per thread wakes each worker, which then sees running false and
			// exits.
			avail.Release(threads);
			for (int i = 0; i < threads; i++) {
				workers[i].t.Join();	
				workers[i].t = null;
			}
			ok = true;
			for (int i = 0; i < totalDigest.Length; i++) {
				if (totalDigest[i] != okDigest[i]) {
					ok = false;
					break;
				}
			}
			tasks = null;
			avail.Dispose();
			queue.Dispose();
			queue = null;
			workers = null;
			long stop = DateTime.Now.Ticks;
			// Returns the elapsed milliseconds on success, or -1 when the digest differs.
			if (ok) {
				return (stop-start)/TimeSpan.TicksPerMillisecond;
			}
			return -1;
		}

        public override void Test()
        {
			if (order == 22) { 
				bool passed = true;
				// Order 22 repeats the run with 1, 2, 4, 8 and 16 threads and passes only if every
				// run matches.
				for (int i = 1; i <= MAX_THREADS; i *= 2) {
					long elapsed = oneRun(i);
					if (elapsed < 0) {
						Console.WriteLine("Threads " + i + " failed!");
						passed = false;
					} else {
						Console.WriteLine(String.Format(
					        CultureInfo.InvariantCulture, "Threads {0}: {1:f3} sec",
							i, elapsed*0.001));
					}
				}
				ok = passed;
			} else { 
				ok = oneRun(THREADS_23) >= 0;
			}
		}

        public override string TestResult {
            get { 

                StringBuilder buf = new StringBuilder("Parallel SHA-1 digest: files = ");
				if (order == 22) { 
					buf.Append(dataFiles).Append(", size = ").Append(dataSize >> 10).Append(
							" KB, threads = ").Append(MAX_THREADS);
				} else { 
					// dataFiles >> 20 truncates, so 32768000 blocks show as 31 M.
					buf.Append(dataFiles >> 20).Append(" M, size = ").Append(dataSize).Append(
							", threads = ").Append(THREADS_23);
				}
				buf.Append(", result = ").Append(ok ? "OK" : "fail").Append("\n");
                buf.Append(SHA1.digestToString(totalDigest));          
                return buf.ToString();
			}
		}
    }
}
