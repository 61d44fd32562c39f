/*
 * Runs a hoop that catches resting weapons: each update it finds weapons inside the rim's box,
 * pulls them one unit toward the hoop's centre, scales their velocities and reports sunk sports
 * balls. For drawing, the hoop is split into a back part and a front part. Each part sorts with
 * its own flat surrogate placed at Z 3 or Z -3, so actors between those depths can sort between
 * the two parts. Draw uses the tag chosen in RegisterToDraw to pick which part to paint.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.Actors
{
    internal class Hoop : Actor
    {

        public Hoop(Thing thing, UpdateContext updateContext) :
            base(thing,updateContext)
        {
           
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // Every actor is checked on every update, so a weapon is affected on each frame that
            // it stays inside the rim.
            foreach (Actor a in updateContext.GameState.actors)
            {
                Weapon w = a as Weapon;

                // A weapon qualifies only in a PhysicsState that is not FlyingState, within 3
                // units of the hoop in Z, and with Y from the hoop's base up to physicsHeight + 1
                // above it.
                if (w is Weapon)
                    if (w.CurrentState is PhysicsActor.PhysicsState)
                        if (!(w.CurrentState is PhysicsActor.FlyingState))
                            if (Math.Abs(w.position.Z - this.position.Z) <= 3)
                                if (w.position.Y >= this.position.Y)
                                if (w.position.Y <= this.position.Y + this.animationSet.physicsHeight + 1)
                                {
                                    // Widths come from the physics X extents. With hoop extents
                                    // -10..10 the hoop gives 20 - 2 = 18, so a weapon whose
                                    // extents span more than 18 is never caught.
                                    int weaponRim = w.animationSet.physicsEndX - w.animationSet.physicsStartX;
                                    int hoopRim = this.animationSet.physicsEndX - this.animationSet.physicsStartX - 2;
                                    if (weaponRim <= hoopRim)
                                    {
                                        // The rim is shrunk by one unit on each side, and the
                                        // right edge is exclusive. A hoop at X 100 with extents
                                        // -10..10 accepts weapon X from 91 up to 108.
                                        int rimLeft = this.position.X + this.animationSet.physicsStartX + 1;
                                        int rimRight = this.position.X + this.animationSet.physicsEndX - 1;
                                        if ((w.position.X >= rimLeft) && w.position.X < (rimRight))
                                        {
                                            // Each axis moves at most one unit per frame, so a
                                            // weapon inside the rim drifts toward the hoop's
                                            // position over several frames.
                                            if (w.position.Z > this.position.Z)
                                                w.position.Z -= 1;
                                            if (w.position.Z < this.position.Z)
                                                w.position.Z += 1;
                                            if (w.position.X > this.position.X)
                                                w.position.X -= 1;
                                            if (w.position.X < this.position.X)
                                                w.position.X += 1;
                                            // Both velocities are scaled with a factor of 230
                                            // through Scale256 on every qualifying frame.
                                            w.velocityX.Scale256(230);
                                            w.velocityY.Scale256(230);
                                            // RegisterSunk runs on every frame a SportsBall passes
                                            // all of the checks above, not just once.
                                            if (w is SportsBall)
                                                (w as SportsBall).RegisterSunk(updateContext);
                                        }
                                    }
                                }

            }
        }


        static AnimationSet hoopSortSurrogateBack = CreateHoopSortSurrogate(3);
        static AnimationSet hoopSortSurrogateFront = CreateHoopSortSurrogate(-3);
        /// <summary>
        /// Builds a sort-only AnimationSet with zero depth at the given Z, X extents -8..9 and
        /// height 2. RegenerateDepthBounds must run after the extents are set, so that sorting sees
        /// them.
        /// </summary>
        static AnimationSet CreateHoopSortSurrogate(int z)
        {
            Pixel3D.Animations.AnimationSet anim = new Pixel3D.Animations.AnimationSet();
            anim.physicsStartZ = z;
            anim.physicsEndZ = z;
            anim.physicsStartX = -(1 + 7);
            anim.physicsEndX = 1 + 8;
            anim.physicsHeight = 2;
            anim.RegenerateDepthBounds();
            return anim;
        }
        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            Animation front = animationSet[Symbols.Front.AsSet()];

            // Tag 0 pairs the back surrogate with the current animation. Tag -1 pairs the front
            // surrogate with the Front animation. Both entries share one render position and
            // facing.
            sortedDrawList.Add(this, 0, this.GetRenderPosition(sp), this.facingLeft, hoopSortSurrogateBack, this.currentAnimation.animation);
            sortedDrawList.Add(this, -1, this.GetRenderPosition(sp), this.facingLeft, hoopSortSurrogateFront, front);
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            Animation front = animationSet[Symbols.Front.AsSet()];

            // Tag -1 draws only the first frame of the Front animation. Tag 0, and any other tag,
            // falls through to the base Actor draw.
            switch (tag)
            {
                case -1:
                    front.Frames[0].Draw(drawContext, this.GetRenderPosition(sp), this.facingLeft);
                    break;
                default:
                    base.Draw(drawContext, tag, sp);
                    break;
            }
        }

    }
}
