/*
 * Array-backed min-heap with ushort priorities, so values range 0 to 65535; Enqueue sifts up,
 * Dequeue sifts the last node down from the root, and two clear methods differ only in whether
 * stored values are released.
 */
using System;

namespace IXNOLIX.Engine
{
	public class ShortPriorityQueue<T>
	{		
		struct Node {
			public ushort priority;
			public T value;
		}
		Node[] nodes;
		int count;

		public ShortPriorityQueue() : this(16)
		{
		}

		public ShortPriorityQueue(int capacity)
		{
			nodes = new Node[capacity];
		}

        public void Clear()
        {
            // Zeroes the slots below count so the array no longer holds references to the removed
            // values.
            Array.Clear(nodes, 0, count);
            count = 0;
        }

        public void ClearFast()
        {
            // Only the count resets; old nodes stay in the array until later Enqueue calls
            // overwrite them.
            count = 0;
        }

		public int Count
		{
			get { return count; }
		}
		public int Capacity
		{
			get { return nodes.Length; }
		}

		public void Enqueue(T value, ushort priority)
		{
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
				p = (i - 1) / 2;
				
				// Stops at the first parent whose priority is not greater, so equal priorities
				// never swap upward.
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

			// Count shrinks before the last node moves to the root, so the vacated slot is never
			// read again; an empty queue indexes -1 and throws.
			nodes[0] = nodes[count = count-1];

			int i = 0;

			int c;
			while (true)
			{
				c = i * 2 + 1;

				if (c >= count)
					break;

				// The smaller child is chosen so the node moved up keeps heap order; e.g. at i 0
				// the children are 1 and 2.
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
