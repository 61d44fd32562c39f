using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using fwd.rollback;
using Pixel3D.Physics;
using Microsoft.Xna.Framework.Input;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Levels;
using Color = Microsoft.Xna.Framework.Color;
using Point = Microsoft.Xna.Framework.Point;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Controllers
{
  /// <summary>
  /// Allows an actor to Navigate towards the player's position.
  /// </summary>
  class TagAlongController : MortalController, IHasNavigator
  {
    /// <summary>
    /// One navigator for the controller's whole lifetime. Callers reach it through GetNavigator and
    /// share its state.
    /// </summary>
    private readonly Navigator navigator = new Navigator();

    #region Functions

    /// <summary>
    /// Grants access to this character's Navigator object.
    /// </summary>
    public Navigator GetNavigator()
    {
      return this.navigator;
    }

    /// <summary>
    /// Gets the ReadyForMore flag.
    /// </summary>
    public bool ReadyForMore
    {
      // Also true after a failed navigation, so callers can issue a new goal instead of waiting.
      get { return this.navigator.Idle || this.navigator.FailedToNavigate; }
    }

    public void SetGoal(UpdateContext updateContext, Ambulator owner, Position newGoal)
    {
      this.navigator.SetGoal(updateContext, owner, newGoal);
    }

    /// <summary>
    /// Returns the sector id at (x, z). If that cell is 0, it searches outward along the same row
    /// and column only, never diagonally. At each radius it tries +x, -x, +z, -z and moves x or z
    /// onto the first nonzero cell. Example: (5,3) is 0 and (6,3) is sector 2, so x becomes 6 and 2
    /// is returned. If nothing is found, it returns 0 with x and z unchanged.
    /// </summary>
    private static byte FindNearestOrthogonalSector(Data2D<byte> sectorMap, ref int x, ref int z)
    {
      byte sectorId;
      if ((sectorId = sectorMap.GetOrDefault(x, z, (byte)0)) != 0)
        return sectorId;
      // A radius of the larger map dimension reaches every cell in the same row and column.
      int r = Math.Max(sectorMap.Width, sectorMap.Height);
      for (int rI = 0; rI < r; rI++)
      {
        if ((sectorId = sectorMap.GetOrDefault(x + rI, z, (byte)0)) != 0)
        {
          x += rI;
          return sectorId;
        }
        if ((sectorId = sectorMap.GetOrDefault(x - rI, z, (byte)0)) != 0)
        {
          x -= rI;
          return sectorId;
        }
        if ((sectorId = sectorMap.GetOrDefault(x, z + rI, (byte)0)) != 0)
        {
          z += rI;
          return sectorId;
        }
        if ((sectorId = sectorMap.GetOrDefault(x, z - rI, (byte)0)) != 0)
        {
          z -= rI;
          return sectorId;
        }
      }
      return sectorMap.GetOrDefault(x, z, (byte)0);
    }

    /// <summary>
    /// Begins a navigation just like SetGoal()
    /// but has the 3D position of the NPC (owner) advance partially towards their navigation goal.
    /// The newGoal is also adjusted so that it is likely a position where the NPC started is already.
    /// This way if we are navigating towards a spinning enemy/player we don't switch sectors. 
    /// </summary>
    public void AdvanceTowardsAndSetGoal(UpdateContext updateContext, Ambulator owner,
      Position newGoal, int advanceSteps)
    {
      Level L = updateContext.GameState.currentLevel;
      Data2D<byte> sectorMap = updateContext.GameState.currentLevel.navigation.sectorMap;

      Position from = owner.position;
      // Both ends are snapped onto sector cells. newGoal is moved too, so the fallback and final
      // SetGoal use the snapped goal.
      byte sectorIdFrom = FindNearestOrthogonalSector(sectorMap, ref from.X, ref from.Z);
      byte sectorIdTarget = FindNearestOrthogonalSector(sectorMap, ref newGoal.X, ref newGoal.Z);

      byte nextThingIdInPath;
      List<PathEdge> path;
      Pathfinding.FindPath(
        new NavRegion(from.X, from.Z),
        sectorIdFrom,
        sectorIdTarget,
        Pathfinding.GetGoalNavRegion(newGoal),
        L.navigation.sectorEdgeRanges,
        L.navigation.navEdges,
        L.navigation.floydWarshallEdgeToSectorDistances,
        owner.CanJumpForNavigation,
        owner.CanClimb,
        owner.CanRun,
        out nextThingIdInPath,
        out path);

      // No path: plain SetGoal with the snapped goal, and the owner is not moved.
      if (path == null)
      {
        // Failed to advance at all... SetG.
        this.navigator.SetGoal(updateContext, owner, newGoal);
        return;
      }

      CharacterMoveRate moveRate = owner.GetMoveRate();

      // Count stands for "no previous direction" on the first step.
      DirectionNumber lastDirection = DirectionNumber.Count;
      int stepsTaken;
      for (stepsTaken = 0; stepsTaken < advanceSteps; stepsTaken++)
      {
        // Get the direction to move. 
        // Passing lastDirection here will avoid un-necessary direction flip-flopping possibilities.
        PathClipResult clip = Pathfinding.GetPathClipResult(L.navigation,
          from, lastDirection, moveRate.walkSpeedX, moveRate.walkSpeedZ, path, newGoal);
        lastDirection = clip.direction;

        Point movement = clip.direction.ToMovement();
        // Speed is looked up by step index, the same way as over consecutive frames.
        movement.X *= MoveSpeed.GetMoveSpeedForFrame(stepsTaken, moveRate.walkSpeedX);
        movement.Y *= MoveSpeed.GetMoveSpeedForFrame(stepsTaken, moveRate.walkSpeedZ);

        // Each axis moves only if the new cell lies in a sector. X is applied first, and the Z
        // check uses the updated X.
        if (sectorMap.GetOrDefault(from.X + movement.X, from.Z, (byte)0) != 0)
          from.X += movement.X;
        if (sectorMap.GetOrDefault(from.X, from.Z + movement.Y, (byte)0) != 0)
          from.Z += movement.Y;

        var result = Pathfinding.AdvancePath(L.navigation, from, ref nextThingIdInPath, ref path, newGoal);
        // Stops early as soon as the path is no longer Active.
        if (result != Pathfinding.PathStatus.Active)
          break;
      }
      // Set the height of the goal.
      int goalCandidateHeight = L.navigation.sectorMinHeight[sectorIdTarget];
      newGoal.Y = goalCandidateHeight;
      int goalGroundHeight = CharacterPhysics.TopmostGroundHeight(ref Pathfinding.commonCPI,
      updateContext.physics, newGoal.X, newGoal.Z, false);
      if (goalGroundHeight < 10000 && goalGroundHeight > newGoal.Y)
        newGoal.Y = goalGroundHeight;
      // Set this NPC's position as close to the newGoal as possible without switching sectors 
      // 'or-else' set the height to the minimum for next[idx] sector.
      from.Y = L.navigation.sectorMinHeight[nextThingIdInPath];
      int fromGroundHeight = CharacterPhysics.TopmostGroundHeight(ref Pathfinding.commonCPI,
      updateContext.physics, from.X, from.Z, false);
      if (fromGroundHeight < 10000 && fromGroundHeight > from.Y)
        from.Y = fromGroundHeight;
      // The owner is moved only once, after all simulated steps. The navigator then continues from
      // here.
      owner.position = from;

      this.navigator.SetGoal(updateContext, owner, newGoal);
    }

    /// <summary>
    /// The Controller can control an actor through the Update method.
    /// </summary>
    public override InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput)
    {
      // Recorded only while grounded on a sector cell, so the respawn point is never mid-air or
      // off the walkable map.
      if (owner.OnGround &&
        updateContext.GameState.currentLevel.navigation.sectorMap.GetOrDefault(owner.position.X, owner.position.Z, (byte)0) != 0)
        this.LastSafeRespawnPosition = owner.position;

      return this.navigator.Update(updateContext, owner, lastInput, MovePreference.None);
    }

    /// <summary>
    /// Call this after this actor's Controller called SetGoal() or AdvanceTowardsAndSetGoal()
    /// when you have to be absolutely sure the actor arrived. This is for Cutscenes etc.
    /// </summary>
    public bool DidArriveGuaranteed(UpdateContext updateContext, Ambulator owner)
    {
      // Success is checked first. After that, an idle or failed navigation snaps the owner onto
      // the goal and counts as arrival. Only a navigation still in progress returns false.
      if (this.navigator.LastNavigationSucceded)
        return true;
      if (this.navigator.Idle || this.navigator.FailedToNavigate)
      {
        // Silently fix the sectorId issue by setting the position to the goal.
        owner.position = this.navigator.Goal;
        owner.PositionWasSetExternally(updateContext, true);
        return true;
      }
      return false;
    }

    #endregion
  }
}
