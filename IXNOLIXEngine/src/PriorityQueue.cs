/*
 * Binary min-heap kept in an array: Enqueue sifts a new node up toward the root and Dequeue moves
 * the last node to the root and sifts it down, so the value with the lowest priority number comes
 * out first.
 */
using System;

namespace IXNOLIX.Engine
{
	public class PriorityQueue<T>
	{		
		struct Node {
			public int priority;
			public T value;
		}
		Node[] nodes;
		int count;

		public PriorityQueue() : this(16)
		{
		}

		public PriorityQueue(int capacity)
		{
			nodes = new Node[capacity];
		}
		public int Count
		{
			get { return count; }
		}
		public int Capacity
		{
			get { return nodes.Length; }
		}

		public void Enqueue(T value, int priority)
		{
			// A full array doubles, e.g. 16 slots become 32, before the new node is written at
			// index count.
			if (count == nodes.Length)
			{
				Array.Resize(ref nodes, nodes.Length * 2);
			}
			int i,p;

			count = count+1;
				
			i = count - 1;
			nodes[i] = new Node { priority = priority, value = value };
			
			while (i > 0)
			{
				// Parent of slot i; e.g. slots 5 and 6 both have parent 2.
				p = (i - 1) / 2;
				
				if (nodes[i].priority >= nodes[p].priority)
					break;

				Node tmp = nodes[i];
				nodes[i] = nodes[p];
				nodes[p] = tmp;

				i = p;
			}
		}

		public T Dequeue()
		{
			T ret = nodes[0].value;

			// Count shrinks before the last node moves to the root, so the loop below never
			// reaches the vacated slot; with count zero the index is -1 and an exception is
			// thrown.
			nodes[0] = nodes[count = count-1];

			int i = 0;

			int c;
			while (true)
			{
				c = i * 2 + 1;

				if (c >= count)
					break;

				// Taking the smaller child keeps heap order after the swap; e.g. at i 0 the
				// children are 1 and 2.
				if (c + 1 < count && nodes[c + 1].priority < nodes[c].priority) c++;

				if (nodes[i].priority <= nodes[c].priority)
					break;

				Node tmp = nodes[c];
				nodes[c] = nodes[i];
				nodes[i] = tmp;

				i = c;
			}
			return ret;
		}

	}
}
