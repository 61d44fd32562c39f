/*
 * Sewer levels with a water hazard. Entering the level starts a looping river sound and makes the
 * story lose the cops. The loop is exposed through IAmbientSoundSource at position zero with no
 * animation set, and it stays null until BeginLevel has run.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using YamlDotNet.Serialization;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	abstract class SewersLevel : WaterHazardLevelBehaviour, IAmbientSoundSource, IAmActOneContent
	{
		AmbientSound riverAmbientSound = null;

		public override void BeginLevel ( UpdateContext updateContext, Level previousLevel, string targetSpawn )
		{
			base.BeginLevel ( updateContext, previousLevel, targetSpawn );

			// The sound is built once per behaviour instance, so re-entering keeps the same sound
			// object. LoseTheCops still runs on every entry.
			if(riverAmbientSound == null)
			{
				var cue = updateContext.Definitions.GetCue(CueName.RiverLoopSound, this);
				var sfx = updateContext.Definitions.GetSound(cue, 0);
				this.riverAmbientSound = new AmbientSound(sfx, -1, cue.volume, cue.pitch, cue.pan);
			}

			updateContext.GameState.storyProgress.LoseTheCops();
		}

		AmbientSound IAmbientSoundSource.AmbientSound 
		{ 
			get { return this.riverAmbientSound; } 
		}
		
		Position IAmbientSoundSource.Position { get { return Position.Zero; } }
		bool IAmbientSoundSource.FacingLeft { get { return false; } }
		Pixel3D.Animations.AnimationSet IAmbientSoundSource.AnimationSet { get { return null; } }
	}
}
