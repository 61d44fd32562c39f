using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// Damage events from damage that was taken.
    /// </summary>
    public class DamageEvent
    {
        public const byte LifetimeTicks = 15;

        public readonly Actor actor;//the actor that was hit
        public readonly short value;//the amount of damage taken
        public byte duration;
        /// <summary>
        /// Only actor and value are set here; duration starts at zero.
        /// </summary>
        public DamageEvent(Actor actor, short value)
        {
            this.actor = actor;
            this.value = value;
        }
    }
}
