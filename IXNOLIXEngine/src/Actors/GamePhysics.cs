using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// The world's physics for one frame (UpdateContext.physics): the level and static heightmaps
    /// (WorldPhysics), and the actors registered as movers by RegisterPhysics. A mover whose
    /// animation set has a heightmap is also ground for the others, at the place it was registered,
    /// unless something holds it. A mover standing on another mover's heightmap is stacked on it,
    /// and is carried along by ProcessStackedMotion when its parent moves. Reset empties it all.
    /// </summary>
    public class GamePhysics : WorldPhysics
    {
        public Actor[] moverActors = new Actor[64];
        /// <summary>
        /// For each mover, the index of the mover it stands on, or -1.
        /// </summary>
        public int[] moverParentIndex = new int[64];
        public int moverCount;

        private AnimationSet[] moverAnimationSets = new AnimationSet[64];
        private Position[] registeredPositions = new Position[64];
        private MoverFlags[] moverFlags = new MoverFlags[64];
        private bool parentsKnown;

        private readonly List<KeyValuePair<Actor, Actor>> ignoredPairs = new List<KeyValuePair<Actor, Actor>>();

        /// <summary>
        /// Movers that DoSeparation could not free from what they were stuck in.
        /// </summary>
        public readonly List<Actor> stuckObjects = new List<Actor>();

        [Flags]
        private enum MoverFlags : byte
        {
            Static = 1,
            PushesOthers = 2,
            PreventsStackAscent = 4,
            PreventsStackDescent = 8,
            DoNotMove = 16,
        }

        public new void Reset()
        {
            base.Reset();
            Array.Clear(moverActors, 0, moverCount);
            Array.Clear(moverAnimationSets, 0, moverCount);
            moverCount = 0;
            parentsKnown = false;
            ignoredPairs.Clear();
            stuckObjects.Clear();
        }

        #region Registration

        /// <summary>
        /// isStatic: never moved by stacked motion or separation. pushesOthers: movers overlapping it
        /// are pushed out by DoSeparation. preventsStackAscent: nothing stacks on it.
        /// preventsStackDescent: it does not stack on others.
        /// </summary>
        public void AddMover(Actor actor, AnimationSet animationSet, bool isStatic = false, bool pushesOthers = false, bool preventsStackAscent = false, bool preventsStackDescent = false)
        {
            if (moverCount == moverActors.Length)
            {
                int capacity = moverCount * 2;
                Array.Resize(ref moverActors, capacity);
                Array.Resize(ref moverParentIndex, capacity);
                Array.Resize(ref moverAnimationSets, capacity);
                Array.Resize(ref registeredPositions, capacity);
                Array.Resize(ref moverFlags, capacity);
            }

            moverActors[moverCount] = actor;
            moverAnimationSets[moverCount] = animationSet;
            registeredPositions[moverCount] = actor.position;
            moverFlags[moverCount] = (isStatic ? MoverFlags.Static : 0) | (pushesOthers ? MoverFlags.PushesOthers : 0)
                    | (preventsStackAscent ? MoverFlags.PreventsStackAscent : 0) | (preventsStackDescent ? MoverFlags.PreventsStackDescent : 0);
            moverParentIndex[moverCount] = -1;
            moverCount++;
            parentsKnown = false;

            if (animationSet.Heightmap != null && actor.IncomingConnection == null)
                AddStatic(actor, new HeightmapView(animationSet.Heightmap, actor.position, actor.facingLeft));
        }

        /// <summary>
        /// The two never stack on or push each other.
        /// </summary>
        public void AddIgnoredPair(Actor a, Actor b)
        {
            ignoredPairs.Add(new KeyValuePair<Actor, Actor>(a, b));
        }

        /// <summary>
        /// The actor is left where it is by stacked motion and separation this frame.
        /// </summary>
        public void SetAsDoNotMove(Actor actor)
        {
            int i = IndexOf(actor);
            if (i != -1)
                moverFlags[i] |= MoverFlags.DoNotMove;
        }

        private int IndexOf(Actor actor)
        {
            for (int i = 0; i < moverCount; i++)
                if (ReferenceEquals(moverActors[i], actor))
                    return i;
            return -1;
        }

        private bool IsIgnoredPair(Actor a, Actor b)
        {
            foreach (var pair in ignoredPairs)
                if ((ReferenceEquals(pair.Key, a) && ReferenceEquals(pair.Value, b)) || (ReferenceEquals(pair.Key, b) && ReferenceEquals(pair.Value, a)))
                    return true;
            return false;
        }

        #endregion

        #region Stacks

        /// <summary>
        /// Finds, for each mover, the heightmapped mover whose top its feet rest on, as registered.
        /// </summary>
        private void FindParents()
        {
            if (parentsKnown)
                return;
            parentsKnown = true;

            for (int c = 0; c < moverCount; c++)
            {
                moverParentIndex[c] = -1;
                if ((moverFlags[c] & MoverFlags.PreventsStackDescent) != 0 || registeredPositions[c].Y <= 0)
                    continue;

                AnimationSet childSet = moverAnimationSets[c];
                Position feet = registeredPositions[c];
                for (int p = 0; p < moverCount; p++)
                {
                    AnimationSet parentSet = moverAnimationSets[p];
                    if (p == c || parentSet.Heightmap == null || (moverFlags[p] & MoverFlags.PreventsStackAscent) != 0
                            || moverActors[p].IncomingConnection != null || IsIgnoredPair(moverActors[c], moverActors[p]) || IsAncestor(c, p))
                        continue;

                    var view = new HeightmapView(parentSet.Heightmap, registeredPositions[p], moverActors[p].facingLeft);
                    int top = 0;
                    int startX = feet.X + childSet.physicsStartX, endX = Math.Max(startX + 1, feet.X + childSet.physicsEndX);
                    for (int x = startX; x < endX; x++)
                        top = Math.Max(top, view.GetHeightAt(x, feet.Z));
                    if (top != 0 && top == feet.Y)
                    {
                        moverParentIndex[c] = p;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Is mover a (so far) below mover b in b's stack?
        /// </summary>
        private bool IsAncestor(int a, int b)
        {
            for (int i = moverParentIndex[b], steps = 0; i != -1 && steps < moverCount; i = moverParentIndex[i], steps++)
                if (i == a)
                    return true;
            return false;
        }

        public Actor GetStackParent(Actor actor)
        {
            FindParents();
            int i = IndexOf(actor);
            return i == -1 || moverParentIndex[i] == -1 ? null : moverActors[moverParentIndex[i]];
        }

        /// <summary>
        /// The movers standing directly on the actor.
        /// </summary>
        public ChildListEnumerable GetStackChildren(Actor actor)
        {
            FindParents();
            return new ChildListEnumerable(this, IndexOf(actor));
        }

        public struct ChildListEnumerable : IEnumerable<Actor>
        {
            private readonly GamePhysics physics;
            private readonly int parentIndex;

            public ChildListEnumerable(GamePhysics physics, int parentIndex)
            {
                this.physics = physics;
                this.parentIndex = parentIndex;
            }

            public IEnumerator<Actor> GetEnumerator()
            {
                if (parentIndex == -1)
                    yield break;
                for (int i = 0; i < physics.moverCount; i++)
                    if (physics.moverParentIndex[i] == parentIndex)
                        yield return physics.moverActors[i];
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// The most movers stacked one on another above any mover (0 when nothing is stacked).
        /// </summary>
        public int GetGlobalMaximumStackDepth()
        {
            FindParents();
            int maximum = 0;
            for (int i = 0; i < moverCount; i++)
            {
                int depth = 0;
                for (int p = moverParentIndex[i]; p != -1 && depth < moverCount; p = moverParentIndex[p])
                    depth++;
                maximum = Math.Max(maximum, depth);
            }
            return maximum;
        }

        /// <summary>
        /// Moves each stacked mover by however far what it stands on moved since it was registered
        /// (counting what that in turn was carried by).
        /// </summary>
        public void ProcessStackedMotion(UpdateContext updateContext)
        {
            FindParents();
            var carried = new Position?[moverCount];
            for (int i = 0; i < moverCount; i++)
            {
                Position delta = CarriedBy(i, carried);
                if (delta != Position.Zero && (moverFlags[i] & (MoverFlags.Static | MoverFlags.DoNotMove)) == 0)
                    moverActors[i].position += delta;
            }
        }

        private Position CarriedBy(int i, Position?[] carried)
        {
            if (carried[i].HasValue)
                return carried[i].Value;

            int p = moverParentIndex[i];
            carried[i] = Position.Zero; // guards against a cycle
            Position delta = p == -1 ? Position.Zero : CarriedBy(p, carried) + (moverActors[p].position - registeredPositions[p]);
            carried[i] = delta;
            return delta;
        }

        #endregion

        #region Separation

        /// <summary>
        /// Pushes movers out of the movers that push others, along X to the nearer side. A mover
        /// left inside solid ground by that is stuck.
        /// </summary>
        public void DoSeparation(UpdateContext updateContext)
        {
            FindParents();
            for (int b = 0; b < moverCount; b++)
            {
                if ((moverFlags[b] & MoverFlags.PushesOthers) == 0)
                    continue;

                Actor blocker = moverActors[b];
                AnimationSet blockerSet = moverAnimationSets[b];
                for (int a = 0; a < moverCount; a++)
                {
                    Actor actor = moverActors[a];
                    if (a == b || (moverFlags[a] & (MoverFlags.Static | MoverFlags.DoNotMove)) != 0 || moverParentIndex[a] == b
                            || ReferenceEquals(actor.IncomingConnection, blocker) || ReferenceEquals(blocker.IncomingConnection, actor) || IsIgnoredPair(actor, blocker))
                        continue;

                    AnimationSet set = moverAnimationSets[a];
                    int blockerStartX = blocker.position.X + blockerSet.physicsStartX, blockerEndX = blocker.position.X + blockerSet.physicsEndX;
                    int startX = actor.position.X + set.physicsStartX, endX = actor.position.X + set.physicsEndX;
                    bool overlaps = startX < blockerEndX && blockerStartX < endX
                            && actor.position.Z + set.physicsStartZ < blocker.position.Z + blockerSet.physicsEndZ
                            && blocker.position.Z + blockerSet.physicsStartZ < actor.position.Z + set.physicsEndZ
                            && actor.position.Y < blocker.position.Y + blockerSet.physicsHeight
                            && blocker.position.Y < actor.position.Y + set.physicsHeight;
                    if (!overlaps)
                        continue;

                    int pushLeft = blockerStartX - endX, pushRight = blockerEndX - startX;
                    actor.position.X += -pushLeft < pushRight ? pushLeft : pushRight;

                    var physicsInfo = new CharacterPhysicsInfo(set, actor);
                    if (CharacterPhysics.GroundHeight(ref physicsInfo, this, actor.position) >= actor.position.Y + set.physicsHeight && !stuckObjects.Contains(actor))
                        stuckObjects.Add(actor);
                }
            }
        }

        #endregion

        #region Queries and regions

        /// <summary>
        /// The first mover of type T, other than ignore, whose physics box covers the column at
        /// (x, z) somewhere from startY to endY.
        /// </summary>
        public T FindTypedColliderInColumn<T>(int x, int z, int startY, int endY, Actor ignore) where T : Actor
        {
            for (int i = 0; i < moverCount; i++)
            {
                T actor = moverActors[i] as T;
                if (actor == null || ReferenceEquals(actor, ignore))
                    continue;
                AnimationSet set = moverAnimationSets[i];
                Position p = actor.position;
                if (x >= p.X + set.physicsStartX && x < p.X + set.physicsEndX && z >= p.Z + set.physicsStartZ && z < p.Z + set.physicsEndZ
                        && startY < p.Y + Math.Max(1, set.physicsHeight) && p.Y < Math.Max(endY, startY + 1))
                    return actor;
            }
            return null;
        }

        /// <summary>
        /// Moves the movers standing on the ground (not on another mover) inside the region, as a
        /// conveyor belt does.
        /// </summary>
        public void DoStaticGroundConveyorRegion(MaskData region, int deltaX, int deltaZ = 0)
        {
            FindParents();
            for (int i = 0; i < moverCount; i++)
            {
                Actor actor = moverActors[i];
                if (moverParentIndex[i] != -1 || !CanBeMovedByRegion(i, region))
                    continue;
                var physicsInfo = new CharacterPhysicsInfo(moverAnimationSets[i], actor);
                if (CharacterPhysics.GroundHeight(ref physicsInfo, this, actor.position) == actor.position.Y)
                    CharacterPhysics.TryMove(ref physicsInfo, this, new Position(deltaX, 0, deltaZ), true, ref actor.position);
            }
        }

        /// <summary>
        /// Moves the movers inside the region whose height is from startY to endY, as blowing air does.
        /// </summary>
        public void DoStaticBlowerRegion(MaskData region, int deltaX, int deltaZ, int startY, int endY)
        {
            for (int i = 0; i < moverCount; i++)
            {
                Actor actor = moverActors[i];
                if (actor.position.Y < startY || actor.position.Y > endY || !CanBeMovedByRegion(i, region))
                    continue;
                var physicsInfo = new CharacterPhysicsInfo(moverAnimationSets[i], actor);
                CharacterPhysics.TryMove(ref physicsInfo, this, new Position(deltaX, 0, deltaZ), false, ref actor.position);
            }
        }

        private bool CanBeMovedByRegion(int i, MaskData region)
        {
            return (moverFlags[i] & (MoverFlags.Static | MoverFlags.DoNotMove)) == 0 && moverActors[i].IncomingConnection == null
                    && region.GetOrDefault(moverActors[i].position.X, moverActors[i].position.Z, false);
        }

        #endregion
    }
}
