using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Bosses
{
    /// <summary>
    /// The shark of the Shark Driver, drawn from its owner's animation set at an offset from it.
    /// </summary>
    public class Shark : CombatEffect, Projectiles.ISpecialProjectile
    {
        public Shark(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY)
            : base(owner.animationSet, owner, damageSource, updateContext, Symbols.SharkDriverShark, offsetX, offsetY)
        {
        }
    }
}
