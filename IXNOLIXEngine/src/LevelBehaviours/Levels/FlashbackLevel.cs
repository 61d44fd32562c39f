using Pixel3D;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	public class FlashbackLevel : LevelBehaviour, IAmActZeroContent
	{
		public override MapDistrict District
		{
			get { return MapDistrict.Flashback; }
		}

		public virtual int FlashbackAiEffectHeight
		{
			// Subclasses override this height. The base level uses 0.
			get { return 0; }
		}

		public override void BeforeUpdate ( UpdateContext updateContext )
		{
			base.BeforeUpdate ( updateContext );

			bool kunioAndRikiHaveDefeatedOtis = updateContext.GameState.storyProgress.otisDefeated || GetActor<Otis>(updateContext) != null;
			if(kunioAndRikiHaveDefeatedOtis)
			{
				// The unlocks run again on every update while the condition holds.
				UnlockKunioAndRikiSpecials(updateContext);
			}
			bool kunioAndRikiHaveDefeatedRandyAndAndy = ( updateContext.GameState.storyProgress.randyDefeated && updateContext.GameState.storyProgress.andyDefeated ) || (GetActor<Randy>(updateContext) != null || GetActor<Andy>(updateContext) != null);
			if(kunioAndRikiHaveDefeatedRandyAndAndy)
			{
				UnlockKunioAndRikiAcroCircus(updateContext);
			}


		}

		static void UnlockKunioAndRikiAcroCircus(UpdateContext updateContext)
		{
			// Unlock the AcroCircus move for kunio & riki
			foreach(var player in updateContext.players)
			{
				var kunioRiki = player as Original;
				if(kunioRiki != null)
				{
					// The cast throws if an Original player's controller is not a
					// PlayerController.
					PlayerController pc = (PlayerController)kunioRiki.controller;
					pc.UnlockMove(2);
				}
			}
		}

		protected static void UnlockKunioAndRikiSpecials(UpdateContext updateContext)
		{
			// Unlock the Upper, Uppercut, and Tackle moves for kunio & riki if they've won against otis
			foreach(var player in updateContext.players)
			{
				var kunioRiki = player as Original;
				if(kunioRiki != null)
				{
					PlayerController pc = (PlayerController)kunioRiki.controller;
					pc.UnlockMove(1);
					pc.UnlockMove(0);
					pc.UnlockMove(3);
				}
			}
		}

		/// <summary>
		/// Only Evil attackers are limited, and only when they stand at or above baseHeight.
		/// Airborne characters are measured by the ground height below them. For example, an Evil
		/// at ground 20 rejects a target whose ground is 27 but accepts one at 26.
		/// </summary>
		public static bool CustomAiTargetValidRule(UpdateContext updateContext, Character from, Character to, int baseHeight)
		{
			// the AI shouldn't be able to target players standing too far above its own ground height
			if(from.team == Team.Evil)
			{
				var fromY = from.position.Y;
				if(!from.OnGround)
				{
					var fromInfo = new CharacterPhysicsInfo(from.animationSet, from);
					fromY = CharacterPhysics.GroundHeight(ref fromInfo, updateContext.physics, from.position);
				}
				if(fromY < baseHeight)
					return true; // nevermind because we're not high enough

				var toY = to.position.Y;

				if(!to.OnGround)
				{
					var toInfo = new CharacterPhysicsInfo(to.animationSet, to);
					toY = CharacterPhysics.GroundHeight(ref toInfo, updateContext.physics, to.position);
				}

				// 6 pixels of wiggle room because we're on 3d levels
				if(toY > (fromY + 6))
					return false; // invalid rule, the player is too high
			}
			return true;
			
		}
	}
}
