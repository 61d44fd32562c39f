/*
 * An unblockable combat effect placed at an exact position and facing. After each base update, it
 * pulls every character in its hit list toward its own Z depth.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using static IXNOLIX.Engine.StateProvider;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class VortexRune : CombatEffect, ISpecialProjectile
    {
        public override bool CanBeBlocked { get { return false; } }
        public VortexRune(UpdateContext updateContext, Character owner, State damageSource, Position position, bool facingLeft)
            : base(updateContext.Definitions.vortexRune, owner, damageSource)
        {
            this.position = position;
            this.facingLeft = facingLeft;
            AnimationDidChange(updateContext);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // Only the anchor's Z is read below. The added 60 is on Y, so it does not change the
            // pull.
            Position centerAnchor = position + new Position(0, 60, 0);
            foreach (Actor item in hitByContinuousEffect)
            {
                Character itemCharacter = item as Character;
                if (itemCharacter == null)
                    continue;

                int deltaZ = centerAnchor.Z - itemCharacter.position.Z;
                if (deltaZ == 0)
                    continue;

                int startZ = itemCharacter.position.Z;
                // Tries to close the whole Z gap in one move. The move can be stopped short, so
                // the real change is measured. The character is then moved vertically by minus
                // that change; for example, a pull of 10 in Z moves it by -10 in Y.
                itemCharacter.MoveTryHorizontal(updateContext, 0, deltaZ);
                int actualDeltaZ = itemCharacter.position.Z - startZ;
                itemCharacter.MoveTryVertical(updateContext, -actualDeltaZ);
            }
        }
    }
}
