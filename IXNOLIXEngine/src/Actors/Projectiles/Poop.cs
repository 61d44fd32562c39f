/*
 * A player-credited bomb that drops rather than flies: it starts with horizontal velocity 0 and
 * vertical velocity 3, enters the ballistic state at once, and explodes on reaching the ground
 * because ExplodesOnGround is true. When it explodes it spawns a pile.
 */
using Pixel3D;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Poop : Bomb, ICausedByPlayer
    {
        public sbyte PlayerIndex { get; set; }

        public Poop(UpdateContext updateContext, Position position, bool facingLeft, sbyte playerIndex)
            : base(updateContext.Definitions.poop, null, null)
        {
            this.facingLeft = facingLeft;
            this.position = position;
            this.velocityX = new PackedVelocity(0);
            this.velocityY = new PackedVelocity(1 * 3);
            this.PlayerIndex = playerIndex;
        
            this.SetState<BallisticState>(updateContext);
        }
        
        public override bool ExplodesOnGround
        {
            get { return true; }
        }

        protected void State_Exploding_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            base.State_Exploding_BeginState(updateContext, previousState);

            // Runs after the base explosion setup. The pile reads its PlayerIndex through this
            // bomb, so the pile stays credited to the same player.
            updateContext.Spawn(PoopPile.Create(updateContext, this));
        }
    }
}
