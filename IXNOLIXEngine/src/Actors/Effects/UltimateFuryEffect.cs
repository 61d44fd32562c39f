/*
 * Places a combat effect at an offset from its owning character, tied to the state that caused it.
 * Which way the effect points comes from its animation, not from its facing.
 */
using IXNOLIX.Engine.Levels;
using Pixel3D;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class UltimateFuryEffect : CombatEffect
    {
        public UltimateFuryEffect(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY)
            : base(updateContext.Definitions.ultimateFury, owner, damageSource)
        {
            SetPositionAndFacingFor(owner, offsetX, offsetY);
            // Facing is forced to false so the sprite is never mirrored. A left-facing owner
            // instead selects the animation tagged Left, and a right-facing owner selects the
            // untagged one.
            facingLeft = false;
            SetAnimationSingleTag(owner.facingLeft ? Symbols.Left : null, updateContext);
        }
    }
}
