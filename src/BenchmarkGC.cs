/*
 * Stresses the garbage collector by growing and pruning a random binary tree whose nodes carry
 * byte arrays, while tracking an estimate of the bytes the tree holds. Each node caches in sum its
 * own estimated size plus its children's sums. After every change Test calls regenerate on the
 * deepest node it touched, which keeps the sums up to the root consistent. The change in root.sum
 * then gives the total bytes allocated and the peak size, and TestResult reports the managed heap
 * size alongside both figures.
 */
using System;
using System.Runtime.CompilerServices;
using MathSupport;

namespace bench
{
    public class BenchmarkGC : DefaultBenchmark
    {
		const int GC_ITER = 1000000;      // number of benchmark iterations
		const int MAX_PATH = 8*9;  //maximal path length from root to node
		const int MIN_DATA = 12;
		const int VAR_DATA = 12*12;


        protected long totalAlloc;
        protected int  maxAlloc;

		/// <summary>
		/// Every node's sum equals mySize plus its children's sums; this holds because all edits in
		/// one iteration lie on the single path that regenerate walks back up.
		/// </summary>
		class TreeNode
		{
			const int INSTANCE_SIZE = 32;
			const int ARRAY_OVERHEAD = 12;
			const int ARRAY_ROUNDUP = 8;
		
			public TreeNode left;
			public TreeNode right;
			public TreeNode up;
			public byte[] data;
			public int    sum;

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			protected static int arraySize(int length)
			{
				if (length <= 0) { 
					return 0;
				}
				// Adds the array overhead and rounds up to a multiple of 8: length 20 gives
				// (20+12+7) & ~7 = 32.
				return length + ARRAY_OVERHEAD + ARRAY_ROUNDUP - 1 & ~(ARRAY_ROUNDUP-1); 
			}

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			protected int mySize()
			{
				return INSTANCE_SIZE + (data == null ? 0 : arraySize(data.Length));
			}
	
			public TreeNode(int dataSize, TreeNode parent) 
			{ 
				left = right = null;
				up = parent;
				data = (dataSize > 0) ? new byte[dataSize] : null;
				sum = mySize();
			}

			/// <summary>
			/// Recomputes sum for this node and then each ancestor through up, bottom to top.
			/// Children off the path keep their sums, which stay correct because they were not
			/// changed.
			/// </summary>
			public void regenerate()
			{
				TreeNode v = this;
				do { 
					v.sum = v.mySize();
					if (v.left != null) { 
						v.sum += v.left.sum;
					} 
					if (v.right != null) { 
						v.sum += v.right.sum;
					} 
					v = v.up;
				} while (v != null);
			}
		}

        public BenchmarkGC() {}

        public override int TestNumber {
            get {
                return 15;
			}
		}
	
		public override void Test()
		{
            int i;
            RandomJames random = new RandomJames();          
            
            TreeNode root = new TreeNode(0, null);
            totalAlloc = maxAlloc = root.sum;
            bool allocationGrows = false;
    
            for (i = 0; i < GC_ITER; i++){
				// Descends 0 to 71 random steps, creating any missing child on the way with 12 to
				// 155 data bytes.
				int pathLength = (int)(random.UniformNumber() * MAX_PATH);
                TreeNode node = root;
				bool modified = false;

				while (pathLength-- > 0) { // pass to node on the selected path
	                if (random.UniformNumber() < 0.5) {
		                if (node.left == null) {
			                node.left = new TreeNode((int)(random.UniformNumber()*VAR_DATA + MIN_DATA), node);
							modified = true;
		                }
		                node = node.left;
					} else {
		                if (node.right == null) { 
			                node.right = new TreeNode((int)(random.UniformNumber()*VAR_DATA + MIN_DATA), node);
							modified = true;
						}
		                node = node.right;
					}
				}    
                // Then drops one child of the final node, if it exists, which releases that whole
                // subtree to the collector.
                if (random.UniformNumber() < 0.5) {
	                if (node.left != null) {
		                node.left = null;
					modified = true;
					}
				} else {
	 	            if (node.right != null) {
		                node.right = null;
					modified = true;
					}
				}
				// A rise in root.sum counts as new allocation. When a rise is followed by a fall,
				// the size before the fall is a local peak and can update maxAlloc.
				if (modified) { 
					int oldSum = root.sum;
	                node.regenerate();
	                int newSum = root.sum;
					if (newSum > oldSum) {
						totalAlloc += newSum - oldSum;
						allocationGrows = true;
					} else { 
						if (allocationGrows && oldSum > maxAlloc) { 
							maxAlloc = oldSum;
						}
						allocationGrows = false;
					} 
				}
			}
			// The final size may itself be the peak if the run ended while the tree was growing.
			int sum = root.sum;
			if (sum > maxAlloc) { 
				maxAlloc = sum; 
			}
        }

        public override String TestResult {
            get {
              // Heap size is given in whole MB plus one; total allocation is rounded to the
              // nearest MB and the peak to the nearest KB by adding half a unit before shifting.
              return String.Format("Garbage collection test in {0}MB ({1}MB, max {2}KB)", 
                      (GC.GetTotalMemory(false) >> 20)+1, (totalAlloc+(1 << 19)) >> 20, 
                      (maxAlloc+(1 << 9)) >> 10);
			}
		}
	}
 }
