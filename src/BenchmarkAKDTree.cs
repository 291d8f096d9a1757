/*
 * Measures a disk-backed AKDTree by inserting uniformly random points and then running a random
 * walk that mixes inserts with searches. Progress lines show the tree's block statistics as the
 * run goes. The constructor picks the operation counts from the benchmark order. Test fills stat
 * from getStat before it closes the tree and deletes the file, and TestResult formats that last
 * snapshot, so it is meaningful only after Test has run.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using MathSupport;

namespace bench
{
    public class BenchmarkAKDTree : DefaultBenchmark
	{
        const int TREE_INSERTIONS = 50000;
        const int TREE_WALK = 100000;
        const int TREE_INSERTIONS_BIG = 500000;
        const int TREE_WALK_BIG = 1000000;

        const int TREE_CACHE = 2048;
        const int TREE_XMAX = 10240;
        const int TREE_YMAX = 10240;
        const int TREE_WALK_AMP = TREE_XMAX / 10;

        const int TREE_XHALF = TREE_XMAX / 2;
        const string TREE_FILE = "akd-tree.bin";

		protected int treeInsertions;
		protected int treeOperations;

		protected int order;
		/// <summary>
		/// Filled by getStat; entries 0, 1, 2, 4 and 5 are printed as reads, writes, flushes, leaf
		/// count and hits.
		/// </summary>
		protected int[] stat;

        public BenchmarkAKDTree(int ord)
		{
            // Order 21 selects the big run of 500000 insertions plus 1000000 walk steps; any other
            // order runs 50000 plus 100000.
            if (ord == 21) {
                treeInsertions = TREE_INSERTIONS_BIG;
                treeOperations = TREE_INSERTIONS_BIG + TREE_WALK_BIG;
			}
            else {
                treeInsertions = TREE_INSERTIONS;
                treeOperations = TREE_INSERTIONS + TREE_WALK;
			}
            stat = new int[6];
            order = ord;
		}

        public override int TestNumber {
            get {
                return order;
			}
		}
		
        public override void Test()
		{
		    RandomJames rnd = new RandomJames();
		    AKDTree tree = new AKDTree(TREE_FILE, TREE_XHALF, TREE_CACHE);
			int ops = 0;
			double x, y;

			while (ops++ < treeInsertions)
			{
				int xx = (int)(rnd.UniformNumber()*TREE_XMAX);
				int yy = (int)(rnd.UniformNumber()*TREE_YMAX);
				tree.insert(xx, yy);
				// ops & 8191 is zero on every multiple of 8192, so a progress line appears about
				// every 8k operations; the trailing \r rewrites the same console line.
				if ((ops & 8191) == 0) {
					tree.getStat(stat);						
					Console.Write("Op: {0}k, rd: {1}k, wr: {2}k, fl: {3}k, leaf: {4}, hits: {5}\r",
						ops/1000, stat[0]/1000, stat[1]/1000,
						stat[2]/1000, stat[4], stat[5]);
				}
			}

		    // The walk starts at the centre of the square, and ops carries on from the insertion
		    // phase, so progress shows the running total.
		    x = TREE_XHALF;
			y = TREE_XHALF;

			while (ops++ < treeOperations)
			{
				 // TREE_WALK_AMP is 1024, so each step moves x and y by an amount in [-512, 512).
				 double dx = rnd.UniformNumber()*TREE_WALK_AMP - TREE_WALK_AMP/2;
				 double dy = rnd.UniformNumber()*TREE_WALK_AMP - TREE_WALK_AMP/2;
				   
				x += dx;
				if (x < 1) x +=  TREE_XMAX;  //periodic boundaries
				if (x >= TREE_XMAX-1) x -= TREE_XMAX;
				y += dy;
				if (y < 1) y +=  TREE_YMAX;  //periodic boundaries
				if (y >= TREE_YMAX-1) y -= TREE_YMAX;

				// About one step in three inserts the current point; the others search for it.
				if (rnd.UniformNumber() < 1.0/3) {
					tree.insert((int)x, (int)y);
				}	else { 
					tree.search((int)x, (int)y);
				}
				if ((ops & 8191) == 0) {
					tree.getStat(stat);						
					Console.Write("Op: {0}k, rd: {1}k, wr: {2}k, fl: {3}k, leaf: {4}, hits: {5}\r",
						ops/1000, stat[0]/1000, stat[1]/1000,
						stat[2]/1000, stat[4], stat[5]);
				}
			}			
			// Takes the final statistics snapshot that TestResult reports, then closes the tree
			// and removes its file; a failed delete is ignored.
			tree.getStat(stat);						
			tree.close();
			try {
				System.IO.File.Delete(TREE_FILE);
			} catch (IOException) {}			
        }

        public override string TestResult { 
            get {
                return String.Format("Adaptive K-D tree on disk: operations: {0}k                         \n" + 
                       "Block reads: {1}k, writes: {2}k, flushes: {3}k, leaf nodes: {4}, hits: {5}", 
                       treeOperations/1000, stat[0]/1000, stat[1]/1000,
                       stat[2]/1000, stat[4], stat[5]);
			}
		}
	}
}
