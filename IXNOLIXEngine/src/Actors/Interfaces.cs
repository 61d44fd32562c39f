using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors
{
    /// <summary>
    /// An actor that attacks can land on.
    /// </summary>
    public interface IHittable
    {
        bool IsTargetFor(Actor actor, UpdateContext updateContext);

        /// <summary>
        /// Returns whether the impact was taken.
        /// </summary>
        bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump);
    }

    /// <summary>
    /// An actor made by an attack; DamageSource is the attacking state.
    /// </summary>
    public interface IDamageSource
    {
        StateProvider.State DamageSource { get; }
    }

    /// <summary>
    /// A state whose hits do damage.
    /// </summary>
    public interface IDoDamage
    {
        byte BaseDamage { get; }
    }

    /// <summary>
    /// An attack the AI tries to dodge; GetMovePrediction marks where it will do damage.
    /// </summary>
    public interface IDodgableActor
    {
        Character Owner { get; }

        unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim = null);
    }

    /// <summary>
    /// An actor that blocks the way until it is opened or removed.
    /// </summary>
    public interface IGate
    {
    }

    public interface IHaveAName
    {
        string Name { get; set; }
    }

    public interface IAmInterestingToTheCamera
    {
    }

    /// <summary>
    /// Actors and states that bring the rest of the world to a halt: only they update.
    /// </summary>
    public interface IPauseTheWorld
    {
    }

    public interface IBumpOnGroundShake
    {
        void BumpOnGroundShake(UpdateContext updateContext);
    }

    /// <summary>
    /// Hits on this count towards the attacker's combo.
    /// </summary>
    public interface ICountTowardsCombos
    {
    }

    /// <summary>
    /// An actor set off by a player (its PlayerIndex), whose damage counts as that player's.
    /// </summary>
    public interface ICausedByPlayer
    {
        sbyte PlayerIndex { get; }
    }

    public interface IAmHeroAlly
    {
    }

    public interface IAmLikeABoss
    {
    }

    public interface IAmAnAnimal
    {
    }

    public interface IAmFemale
    {
    }

    public interface IDontSpeak
    {
    }

    public interface IAmRagDollImmune
    {
    }

    /// <summary>
    /// A state in which the actor is a garden gnome.
    /// </summary>
    public interface IAmAGnome
    {
    }

    /// <summary>
    /// Attacks from states with this break an opponent's block.
    /// </summary>
    public interface IBreakBlocks
    {
    }

    public interface IProtoAttack
    {
    }

    public interface ICanAcroCircus
    {
        bool IsInAcroCircus { get; }
    }
}

namespace IXNOLIX.Engine.Actors.Projectiles
{
    /// <summary>
    /// A projectile thrown as a special move; damage from it counts as its Owner's.
    /// </summary>
    public interface ISpecialProjectile
    {
        Character Owner { get; }
    }
}

namespace IXNOLIX.Engine.Actors.Gangs
{
    public interface ICanBeCloned
    {
        bool IsClone { get; set; }
    }
}

namespace IXNOLIX.Engine.Actors.Effects
{
    /// <summary>
    /// An actor that is not removed on falling into a pit.
    /// </summary>
    public interface ISurvivePits
    {
    }
}

namespace IXNOLIX.Engine.Actors.Weapons
{
    /// <summary>
    /// An actor that can hold another (HeldActor).
    /// </summary>
    public interface ICanHoldThings
    {
        Actor HeldActor { get; }

        void ReleaseHoldOn(UpdateContext updateContext, Actor actorToRelease);

        void DropEverything(UpdateContext updateContext, int xScale = 1, int yScale = 1);
    }
}

namespace IXNOLIX.Engine.Actors.Bosses
{
    public interface IAnimalWhisperer
    {
    }
}

namespace IXNOLIX.Engine
{
    /// <summary>
    /// A level behaviour in which crimes are not reported to the police.
    /// </summary>
    public interface IDontReportCrime
    {
    }
}
