using Pixel3D;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    /// <summary>
    /// The fiery burp after eating something spicy; it damages as the eater's current move.
    /// </summary>
    public class SpicyBurp : CombatEffect, ISpecialProjectile
    {
        private SpicyBurp(UpdateContext updateContext, Character owner, Position position, bool facingLeft)
            : base(updateContext.Definitions.burp, owner, owner.CurrentState)
        {
            this.position = position;
            this.facingLeft = facingLeft;
            SetAnimation(new TagSet(Symbols.Spicy), updateContext);
        }

        public static SpicyBurp Create(UpdateContext updateContext, Character owner, Position position, bool facingLeft)
        {
            return new SpicyBurp(updateContext, owner, position, facingLeft);
        }
    }
}
