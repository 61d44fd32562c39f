/*
 * Sets the game state's background player to the default animation of cutsceneSlickEscapeSlow; all
 * other behaviour comes from CutsceneBehaviour.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes
{
	public class SlickEscapeSoloCutscene : CutsceneBehaviour, IAmActZeroContent
	{
		protected override void SetCutscene(UpdateContext updateContext)
		{
			updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneSlickEscapeSlow.DefaultAnimation);
		}
	}
}
