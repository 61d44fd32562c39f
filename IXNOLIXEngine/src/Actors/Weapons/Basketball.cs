/*
 * SportsBall is the shared base for thrown balls, which spin fast and bounce. It tracks whether
 * the current flight has already been counted as sunk, so each throw is reported to the
 * achievement tracker at most once. Basketball adds a default throw with both forward and vertical
 * components.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.LevelBehaviours;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public abstract class SportsBall : Weapon
	{
		/// <summary>
		/// This is true between a counted sink and the next frame the ball is on the ground.
		/// </summary>
		public bool sunk;

		public override WeaponCategory Category
		{
			get
			{
				return WeaponCategory.Sports;
			}
		}

		public override int Rotation256PerFrame
		{
			get
			{
				return 1200;
			}
		}

		/// <summary>
		/// The restitution matches Hat (204), but the ground friction value of 254 is higher than
		/// Hat's 183.
		/// </summary>
		public override int CoefficientOfRestitution256
		{
			get
			{
				return 204;
			}
		}

		public override int GroundFriction256
		{
			get
			{
				return 254;
			}
		}

		protected SportsBall(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		protected SportsBall(Position position, AnimationSet animationSet) : base(position, animationSet) { }

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			// The flag is cleared only after base.Update, so landing re-arms counting for the next
			// throw.
			if (onGround)
				sunk = false;
		}

		public void RegisterSunk(UpdateContext updateContext)
		{
			// A sink counts only for a loose ball whose owner is a player, and only if it has not
			// been counted since the ball last touched the ground.
			if (!sunk && !IsHeld && owner != null && owner.IsPlayer)
			{
				int playerIndex = owner.GetPlayerIndex();
				if (this is Basketball)
				{
					if (updateContext.achievementTracker != null)
						updateContext.achievementTracker.RegisterSunkBasketball(playerIndex);
				}
				else if (this is Dodgeball)
				{
					if (updateContext.achievementTracker != null)
						updateContext.achievementTracker.RegisterSunkDodgeball(playerIndex);
				}

				// The flag is set even when the achievement tracker is null or the ball is neither
				// subtype.
				sunk = true;
			}
		}
	}

	public class Basketball : SportsBall
	{
		public override WeaponType Type { get { return WeaponType.Basketball; } }

		public Basketball(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public Basketball(Position position, AnimationSet animationSet) : base(position, animationSet) { }

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Throw(710, 1280);
		}
	}
}
