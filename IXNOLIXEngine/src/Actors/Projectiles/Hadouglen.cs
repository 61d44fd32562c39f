/*
 * A projectile fired from its owner whose type chooses which flight and hit animations it plays:
 * one pair for Ex, one for Proto, and a default pair for any other type. The starting position is
 * offset from the owner and mirrored to match the owner's facing.
 */
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Hadouglen : Projectile, ISpecialProjectile,IProtoAttack
    {
        public HadouglenType type;

        public Hadouglen(UpdateContext updateContext, Actor owner, StateProvider.State damageSource,HadouglenType type,int offsetX, int offsetY) : base(updateContext.Definitions.hadouglen, owner, damageSource)
        {
            this.type = type;
            
            // offsetX is multiplied by the owner's DirectionX so it mirrors with the owner's
            // facing; offsetY is added as is, and Z matches the owner.
            position.X = owner.position.X + offsetX * owner.DirectionX;
            position.Y = owner.position.Y + offsetY;
            position.Z = owner.position.Z;
            facingLeft = owner.facingLeft;

            this.SetState<IdleState>(updateContext, false);
        }
        protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            switch (type)
            {
                // Any type other than Ex or Proto falls through to the default animations, both
                // here and in the hit state.
                default:
                    SetAnimationSingleTag(Symbols.Hadouglen,updateContext);
                    break;
                case HadouglenType.Ex:
                    SetAnimationSingleTag(Symbols.HadouglenEx,updateContext);
                    break;
                case HadouglenType.Proto:
                    SetAnimationSingleTag(Symbols.Protoken,updateContext);
                    break;
            }
        }
        protected void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            switch (type)
            {
                default:
                    SetAnimationSingleTag(Symbols.Hit,updateContext);
                    break;
                case HadouglenType.Ex:
                    SetAnimationSingleTag(Symbols.HitEx,updateContext);
                    break;
                case HadouglenType.Proto:
                    SetAnimationSingleTag(Symbols.HitProto,updateContext);
                    break;
            }
        }
        
    }
}
