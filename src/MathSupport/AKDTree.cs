using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MathSupport
{
    /// <summary>
    /// Adaptive 2-D k-d tree of integer points: the inner nodes stay in memory, and each leaf is a
    /// 512-byte block of a file (a point count and up to 63 x, y pairs), read and written through a
    /// least-recently-used write-back cache of blocks.
    /// </summary>
    public class AKDTree
    {
        const int BLOCK_INTS = 128;
        const int BLOCK_BYTES = BLOCK_INTS * sizeof(int);
        const int MAX_POINTS = (BLOCK_INTS - 1) / 2;

        /// <summary>
        /// A leaf when low is null; an inner node sends a point whose coordinate on axis (0 x, 1 y)
        /// is below split to low, any other to high.
        /// </summary>
        protected class Node
        {
            public int axis;
            public int split;
            public Node low;
            public Node high;
            public int block;
        }

        /// <summary>
        /// A cached block: data[0] is the point count, then the x, y pairs.
        /// </summary>
        protected class Block
        {
            public int index;
            public bool dirty;
            public int[] data = new int[BLOCK_INTS];
        }

        protected FileStream file;
        protected Node root;
        protected int cacheBlocks;
        protected Dictionary<int, LinkedListNode<Block>> cache =
            new Dictionary<int, LinkedListNode<Block>>();
        protected LinkedList<Block> lru = new LinkedList<Block>();
        protected int reads;
        protected int writes;
        protected int evictions;
        protected int innerNodes;
        protected int leafNodes;
        protected int hits;

        /// <summary>
        /// Creates the file new; the root splits the plane at x = split into two empty leaves.
        /// </summary>
        public AKDTree(string fileName, int split, int cacheBlocks)
        {
            file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 1);
            this.cacheBlocks = cacheBlocks;
            root = new Node();
            root.split = split;
            root.low = new Node();
            root.high = new Node();
            newBlock(root.low);
            newBlock(root.high);
            innerNodes = 1;
        }

        /// <summary>
        /// Gives the leaf a new, empty block at the end of the file.
        /// </summary>
        protected Block newBlock(Node leaf)
        {
            leaf.block = leafNodes++;
            Block b = cacheSlot(leaf.block);
            b.dirty = true;
            return b;
        }

        protected Node leaf(int x, int y)
        {
            Node n = root;
            while (n.low != null) {
                n = (n.axis == 0 ? x : y) < n.split ? n.low : n.high;
            }
            return n;
        }

        protected void write(Block b)
        {
            file.Position = (long)b.index * BLOCK_BYTES;
            file.Write(MemoryMarshal.AsBytes(b.data.AsSpan()));
            b.dirty = false;
            writes++;
        }

        /// <summary>
        /// A cache entry for block index, made room for by evicting the least recently used block.
        /// </summary>
        protected Block cacheSlot(int index)
        {
            LinkedListNode<Block> entry;
            if (cache.Count >= cacheBlocks) {
                entry = lru.Last;
                lru.RemoveLast();
                cache.Remove(entry.Value.index);
                evictions++;
                if (entry.Value.dirty) {
                    write(entry.Value);
                }
            } else {
                entry = new LinkedListNode<Block>(new Block());
            }
            entry.Value.index = index;
            entry.Value.data[0] = 0;
            cache[index] = entry;
            lru.AddFirst(entry);
            return entry.Value;
        }

        protected Block getBlock(int index)
        {
            LinkedListNode<Block> entry;
            if (cache.TryGetValue(index, out entry)) {
                hits++;
                lru.Remove(entry);
                lru.AddFirst(entry);
                return entry.Value;
            }
            Block b = cacheSlot(index);
            file.Position = (long)index * BLOCK_BYTES;
            file.ReadExactly(MemoryMarshal.AsBytes(b.data.AsSpan()));
            reads++;
            return b;
        }

        protected static int find(int[] data, int x, int y)
        {
            for (int i = 0; i < data[0]; i++) {
                if (data[1 + 2 * i] == x && data[2 + 2 * i] == y) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds the point to the leaf whose region holds it, unless it is stored already; a full
        /// leaf first splits at the median of the axis on which its points spread wider.
        /// </summary>
        public void insert(int x, int y)
        {
            Node n = leaf(x, y);
            Block b = getBlock(n.block);
            int[] data = b.data;
            if (find(data, x, y) >= 0) {
                return;
            }
            if (data[0] == MAX_POINTS) {
                int[][] coords = { new int[MAX_POINTS], new int[MAX_POINTS] };
                for (int i = 0; i < MAX_POINTS; i++) {
                    coords[0][i] = data[1 + 2 * i];
                    coords[1][i] = data[2 + 2 * i];
                }
                Array.Sort(coords[0]);
                Array.Sort(coords[1]);
                int last = MAX_POINTS - 1;
                int axis = coords[0][last] - coords[0][0] >= coords[1][last] - coords[1][0] ? 0 : 1;
                int[] c = coords[axis];
                int median = MAX_POINTS / 2;
                // With the smallest value at the median, the split moves up to the next larger value,
                // so that both halves get a point.
                while (c[median] == c[0]) {
                    median++;
                }
                n.axis = axis;
                n.split = c[median];
                n.low = new Node();
                n.low.block = n.block;
                n.high = new Node();
                int[] high = newBlock(n.high).data;
                innerNodes++;
                int count = data[0];
                data[0] = 0;
                for (int i = 0; i < count; i++) {
                    int[] into = data[1 + 2 * i + axis] < n.split ? data : high;
                    into[1 + 2 * into[0]] = data[1 + 2 * i];
                    into[2 + 2 * into[0]] = data[2 + 2 * i];
                    into[0]++;
                }
                b.dirty = true;
                insert(x, y);
                return;
            }
            data[1 + 2 * data[0]] = x;
            data[2 + 2 * data[0]] = y;
            data[0]++;
            b.dirty = true;
        }

        public bool search(int x, int y)
        {
            return find(getBlock(leaf(x, y).block).data, x, y) >= 0;
        }

        /// <summary>
        /// [0] blocks read, [1] blocks written, [2] blocks evicted, [3] inner nodes, [4] leaf nodes,
        /// [5] block requests served from the cache.
        /// </summary>
        public void getStat(int[] stat)
        {
            stat[0] = reads;
            stat[1] = writes;
            stat[2] = evictions;
            stat[3] = innerNodes;
            stat[4] = leafNodes;
            stat[5] = hits;
        }

        /// <summary>
        /// Writes every changed block still in the cache, then closes the file.
        /// </summary>
        public void close()
        {
            foreach (Block b in lru) {
                if (b.dirty) {
                    write(b);
                }
            }
            file.Dispose();
        }
    }
}
