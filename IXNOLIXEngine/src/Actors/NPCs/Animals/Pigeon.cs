/*
 * Runs a pigeon as a two-state actor with a BeginState and Update method pair for each state. It
 * sits idle until a living character comes close, or until something hits it, and then it switches
 * to leaving. While leaving it picks a facing, climbs one unit per tick and drifts sideways every
 * other frame. It may drop one poop projectile credited to the recorded player index, and it is
 * destroyed above height 10000.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;
using Pixel3D;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using Color = Microsoft.Xna.Framework.Color;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Actors.NPCs.Animals
{
  public sealed class Pigeon : Actor, IAmAnAnimal, IHittable
  {
    public Pigeon(AnimationSet animationSet) : base(animationSet) { }

    public Pigeon(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
    {
      // Default behaviour is spawn stationary
      this.SetState<IdleState>(updateContext);
    }

    public override void Update(UpdateContext updateContext)
    {
      base.Update(updateContext);
    }

    private class IdleState : State { }

    /// <summary>
    /// Never reset, so each pigeon drops at most one poop.
    /// </summary>
    bool pooped = false;
    /// <summary>
    /// Set only in State_Idle_Update, so a pigeon scared off by a hit keeps -1.
    /// </summary>
    sbyte playerIndex = -1;

    private void State_Idle_BeginState(UpdateContext updateContext, State previousState)
    {
      this.SetAnimation(TagSet.Empty, updateContext);
    }

    private void State_Idle_Update(UpdateContext updateContext)
    {
      Character closestCharacter = this.GetClosestAliveCharacter(updateContext);
      // The bounds are strict and Y is ignored: a character 9 units away on X and 19 on Z triggers
      // leaving, but one 10 away on X does not, at any height.
      if (closestCharacter != null &&
        Math.Abs(closestCharacter.position.Z - position.Z) < 20 &&
        Math.Abs(closestCharacter.position.X - position.X) < 10)
      {
        // Recorded before leaving so that the poop spawned later is attributed to this character's
        // player index.
        this.playerIndex = (sbyte)closestCharacter.GetPlayerIndex();
        this.SetState<LeavingState>(updateContext);
      }
    }

    private class LeavingState : State { }

    private void State_Leaving_BeginState(UpdateContext updateContext, State previousState)
    {
      this.SetAnimation(new TagSet(Symbols.InAir), updateContext);
      // Decide face direction
      this.facingLeft = updateContext.random.NextBoolean();
      // In Greenback Lane the Pigeon always flies right
      if (updateContext.GameState.currentLevelBehaviour is GreenbackLane)
        this.facingLeft = false;
    }

    private void State_Leaving_Update(UpdateContext updateContext)
    {
      // Fly forward and up
      this.position.Y += 1;
      // Destroy does not end the tick, so the sideways move and poop check below still run this
      // frame.
      if (this.position.Y > 10000)
        updateContext.Destroy(this);

      // Moves DirectionX on even frames only, so the pigeon drifts sideways at half the rate it
      // climbs.
      if (updateContext.GameState.frameCounter % 2 == 0)
        this.position.X += this.DirectionX;
      
      // Poop
      if (!pooped && updateContext.DutyCycle(60) && updateContext.random.NextBoolean(25))
      {
        // Spawned two units below the pigeon, facing its way; the flag then blocks any further
        // poop.
        updateContext.Spawn(new Projectiles.Poop(updateContext, this.position + new Position(0, -2, 0), 
          this.facingLeft, this.playerIndex));
        pooped = true;
      }
    }

    public bool IsTargetFor(Actor actor, UpdateContext updateContext)
    {
      // Returns IsPlayer and ignores the asking actor.
      return this.IsPlayer;
    }

    #region IAmAnAnimal - Pigeon

    /// <summary>
    /// Any impact scares the pigeon into leaving, and the damage and bump values are ignored.
    /// </summary>
    public bool TryTakeImpact(
      UpdateContext updateContext,
      List<string> triggers,
      TransformedMaskData attackMask,
      TransformedMaskData hitMask,
      Actor attacker,
      short damage, 
      bool shouldBump)
    {
      // Scare pigeons when hit
      this.RegisterAnimalImpact(updateContext, attacker);
      this.SetState<LeavingState>(updateContext);
      
      // This is not a proper Hit - return false to destroy the projectile after the impact.
      return false;
    }
    #endregion
  }
}
