using System;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Weapons
{
  /// <summary>
  /// Milk will "splat" when picked up and thrown at an enemy.
  /// Only smashable if thrown.
  /// </summary>
  public class Milk : BreakableWeapon
  {
    #region Weapon Base

    public override WeaponCategory Category
    {
      get { return WeaponCategory.Household; }
    }

    public override Story.WeaponType Type
    {
      get { return WeaponType.Milk; }
    }

    public override bool IsHeavy { get { return true; } }

    /// <summary>
    /// Zero keeps the carton from spinning in flight.
    /// </summary>
    public override int Rotation256PerFrame { get { return 0; } }
    /// <summary>
    /// Fixed-point fractions of 256: 204/256 is about 0.8 and 220/256 about 0.86.
    /// </summary>
    public override int CoefficientOfRestitution256 { get { return 204; } }
    public override int GroundFriction256 { get { return 220; } }

    public override int Mass { get { return 8; } }

    #endregion

    public Milk(Thing thing, UpdateContext updateContext)
      :base(thing, updateContext)
    {
      // Both constructors set the hit count, so placed and directly created milk break alike.
      this.Initalize();
    }

    public Milk(Position position, AnimationSet animationSet)
      : base(position, animationSet)
    {
      this.Initalize();
    }

    private void Initalize()
    {
      // Milk takes more damage to shatter
      this.HitsBeforeBreaking = 40;
    }


    /// <summary>
    /// Gets triggered when an explosive barrel lands next to this weapon.
    /// </summary>
    public override void BumpOnGroundShake(UpdateContext updateContext)
    {
      // Nothing should happen here...
      // Do not call the base method!
    }
  }
}
