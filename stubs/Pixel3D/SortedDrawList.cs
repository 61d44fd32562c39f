// Stand-in for the Pixel3D engine's SortedDrawList: the frame's draws, put in back-to-front order and drawn.

using System;
using System.Collections.Generic;
using Pixel3D.Animations;

namespace Pixel3D.Sorting
{
    public class SortedDrawList
    {
        public struct DrawItem
        {
            public IDrawObject drawObject;
            public int tag;
            public Position position;
            public bool facingLeft;
            public AnimationSet animationSet;
        }

        struct OrderPair
        {
            public IDrawObject backObject;
            public int backTag;
            public IDrawObject frontObject;
            public int frontTag;
        }

        /// <summary>In the order added.</summary>
        public readonly List<DrawItem> sortingInfo = new List<DrawItem>();
        public readonly List<Bounds> bounds = new List<Bounds>();
        readonly List<OrderPair> forcedOrders = new List<OrderPair>();
        readonly List<int[]> pendingTagOrders = new List<int[]>();
        int[] backToFront = new int[0];
        /// <summary>After Sort: an edge a→b (indices in the order added) where a's bounds overlap b's and a draws behind b.</summary>
        public uint[] edgeBits = new uint[0];

        public bool IsSorted { get; private set; }

        /// <summary>The drawing side of sortingInfo (each item's draw object and tag).</summary>
        public List<DrawItem> drawingInfo
        {
            get { return sortingInfo; }
        }

        public int Count
        {
            get { return sortingInfo.Count; }
        }

        public IEnumerable<DrawItem> BackToFront
        {
            get
            {
                foreach (int index in backToFront)
                {
                    yield return sortingInfo[index];
                }
            }
        }

        public void Clear()
        {
            sortingInfo.Clear();
            bounds.Clear();
            forcedOrders.Clear();
            pendingTagOrders.Clear();
            IsSorted = false;
        }

        public void Add(IDrawObject drawObject, int tag, Position position, bool facingLeft, AnimationSet animationSet, Animation animation)
        {
            Add(drawObject, tag, position, facingLeft, animationSet, animation.GetBoundsInWorld(position, facingLeft));
        }

        public void Add(IDrawObject drawObject, int tag, Position position, bool facingLeft, AnimationSet animationSet, Bounds worldBounds)
        {
            foreach (int[] order in pendingTagOrders)
            {
                forcedOrders.Add(new OrderPair { backObject = drawObject, backTag = order[0], frontObject = drawObject, frontTag = order[1] });
            }
            pendingTagOrders.Clear();
            sortingInfo.Add(new DrawItem { drawObject = drawObject, tag = tag, position = position, facingLeft = facingLeft, animationSet = animationSet });
            bounds.Add(worldBounds);
            IsSorted = false;
        }

        /// <summary>For the next object added: its draw with backTag goes behind its draw with frontTag.</summary>
        public void ForceDrawOrder(int backTag, int frontTag)
        {
            pendingTagOrders.Add(new[] { backTag, frontTag });
        }

        /// <summary>The tags that the next object added draws in keep the given order among themselves.</summary>
        public void ForceInheritDrawOrders(int backTag, int frontTag)
        {
            ForceDrawOrder(backTag, frontTag);
        }

        /// <summary>backObject's draw with backTag goes behind frontObject's draw with frontTag.</summary>
        public void ForceDrawOrderDeferred(IDrawObject backObject, int backTag, IDrawObject frontObject, int frontTag)
        {
            forcedOrders.Add(new OrderPair { backObject = backObject, backTag = backTag, frontObject = frontObject, frontTag = frontTag });
            IsSorted = false;
        }

        int IndexOf(IDrawObject drawObject, int tag)
        {
            for (int i = 0; i < sortingInfo.Count; i++)
            {
                if (ReferenceEquals(sortingInfo[i].drawObject, drawObject) && sortingInfo[i].tag == tag)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Ordered by DrawOrdering.Compare; then the forced orders move a front draw
        /// to just after its back draw. debugRemovedEdge hears of forced orders that name a draw not
        /// in the list.
        /// </summary>
        public void Sort(Action<int, int> debugRemovedEdge)
        {
            List<int> order = new List<int>();
            for (int i = 0; i < sortingInfo.Count; i++)
            {
                order.Add(i);
            }
            order.Sort((a, b) =>
            {
                int byPosition = DrawOrdering.Compare(sortingInfo[a].animationSet, sortingInfo[b].animationSet, sortingInfo[a].position, sortingInfo[b].position, sortingInfo[a].facingLeft, sortingInfo[b].facingLeft, null);
                return byPosition != 0 ? byPosition : a.CompareTo(b);
            });
            foreach (OrderPair pair in forcedOrders)
            {
                int back = IndexOf(pair.backObject, pair.backTag);
                int front = IndexOf(pair.frontObject, pair.frontTag);
                if (back < 0 || front < 0)
                {
                    if (debugRemovedEdge != null)
                    {
                        debugRemovedEdge(back, front);
                    }
                    continue;
                }
                if (order.IndexOf(front) < order.IndexOf(back))
                {
                    order.Remove(front);
                    order.Insert(order.IndexOf(back) + 1, front);
                }
            }
            backToFront = order.ToArray();
            edgeBits = EdgeBits.Create(Count);
            for (int i = 0; i < backToFront.Length; i++)
            {
                for (int j = i + 1; j < backToFront.Length; j++)
                {
                    if (bounds[backToFront[i]].Intersects(bounds[backToFront[j]]))
                    {
                        EdgeBits.SetEdge(edgeBits, Count, backToFront[i], backToFront[j]);
                    }
                }
            }
            IsSorted = true;
        }

        public void DrawAll(DrawContext drawContext, IDrawSmoothProvider sp)
        {
            if (!IsSorted)
            {
                Sort(null);
            }
            foreach (int index in backToFront)
            {
                sortingInfo[index].drawObject.Draw(drawContext, sortingInfo[index].tag, sp);
            }
        }
    }
}
