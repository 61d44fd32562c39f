/*
 * Ring prop that registers as both a mover and a static heightmap, so characters can stand on it.
 * ShakeTick scans the characters stacked on the ring. A character counts if it is on the first
 * tick of a landing or downed animation, other than the plain downed state. It is then tested
 * against the bounce surface mask. Bounce plays the bounce animation once and then goes back to
 * idle.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class WrestlingRing : Actor
    {
        public WrestlingRing(AnimationSet animationSet) : base(animationSet) { }

        public WrestlingRing(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this,
                                           animationSet,
                                           true,
                                           false,
                                           false,
                                           false);

            // The heightmap view is built from the ring's position and facing at registration
            // time.
            updateContext.physics.AddStatic(null, new HeightmapView(animationSet.Heightmap, position, facingLeft));
        }

        public void Bounce(UpdateContext updateContext)
        {
            SetState<BounceState>(updateContext);
        }

        public bool ShakeTick(UpdateContext updateContext)
        {
            // Only actors physics reports as stacked on the ring are checked, and only Character
            // instances among them.
            foreach (var child in updateContext.physics.GetStackChildren(this))
            {
                var character = child as Character;
                if (character != null)
                {
                    // Requiring tick 0 makes each landing or knock-down count once, on its first
                    // tick.
                    if ((character.CurrentState is Ambulator.IAmLanding ||
                        (character.CurrentState is Character.IAmDowned && !(character.CurrentState is Character.DownedState))
                        ) && character.currentAnimation.tick == 0)
                    {
                        TransformedMaskData surfaceMaskXZ = GetWrestlingRingSurfaceMaskXZ(new TagSet(Symbols.Bounce));
                        var maskColor = surfaceMaskXZ.GetOrDefault(character.position.X, character.position.Z, false);

                        // The first qualifying character decides the result, even when its mask
                        // value is false; any later children are not checked.
                        return maskColor;
                    }
                }
            }

            return false;
        }

        public TransformedMaskData GetWrestlingRingSurfaceMaskXZ(TagSet maskContext)
        {
            var data = this.GetMaskXZ(maskContext);
            // The bounce-tagged XZ mask has its OffsetY lowered by 25 before ShakeTick tests
            // positions against it.
            data.maskData.OffsetY -= 25;

            return data;
        }

        private class IdleState : StateProvider.State
        { }

        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext)
        {

        }

        private class BounceState : StateProvider.State
        { }

        void State_Bounce_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Bounce), updateContext);
        }

        void State_Bounce_Update(UpdateContext updateContext)
        {
            // The bounce state only lasts as long as its animation.
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }

    }
}
