/*
 * A civilian character that idles until told to leave, then walks off and removes itself. The full
 * constructor gives it a DocileController, the civilian team, an uppercase name looked up from the
 * definitions in the game's current language, and the idle state. Leave enters LeavingState, whose
 * begin handler records the current frame, sets the controller's goal to the nearest usable
 * teleporter's navigation target (or the level's fallback position) and switches at once to
 * walking. Update then destroys the character once 600 has elapsed since that recorded frame.
 */
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.OG
{
    public class Cyndi : MortalHost, IHaveAName
    {
        public string Name { get; set; }

        public Cyndi(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public Cyndi(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            this.controller = new DocileController(this);
            this.team = Team.Civilian;
            this.Name = updateContext.Definitions.GetSingleStringUppercase(new TagSet(animationSet.behaviour, Symbols.Name), updateContext.GameState.language);
            this.SetState<Ambulator.IdleState>(updateContext);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers,
                definitions.characterShadow.cachedShadowBounds, animationSet.physicsStartX,
                animationSet.physicsEndX, GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
        }

        /// <summary>
        /// Frame counter value at which leaving began; -1 means the character is not leaving, and
        /// any other value starts the destruction timer checked in Update.
        /// </summary>
        public int leftAt = -1;

        public override void Update(UpdateContext updateContext)
        {
            // Example: leftAt 1000 means the character is destroyed once TimeElapsed(1000, 600)
            // reports true, whatever state it is in by then.
            if (leftAt > -1 && updateContext.TimeElapsed( leftAt, 600))
            {
                updateContext.Destroy(this);
            }
            base.Update(updateContext);
        }

        public void Leave(UpdateContext updateContext)
        {
            // State_Leaving_BeginState casts controller to DocileController to set its goal, so a
            // character that has no controller first gets the same docile, civilian setup as the
            // full constructor.
            if (this.controller == null)
            {
                this.controller = new DocileController(this);
                this.team = Team.Civilian;
            }
            this.SetState<LeavingState>(updateContext);
            DismissCharms(updateContext);
        }

        void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Talking), updateContext);
        }

        public class LeavingState : StateProvider.State, Actors.Ambulator.ICantBeHit, Character.ICantBeGrabbed
        {
        }

        void State_Leaving_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            leftAt = updateContext.GameState.frameCounter;
            Position p;
            // The fallback takes the first entry listed under Symbols.FallbackPosition, so a level
            // with no usable teleporter must define at least one such position.
            if (!NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, position, out p))
            {
                p = updateContext.GameState.currentLevel.positions[Symbols.FallbackPosition][0].position;
            }
            ((DocileController)controller).SetGoal(updateContext, this, p);
            // The leaving state only sets things up; walking carries the character to the goal
            // while the timer started above keeps running.
            this.SetState<Ambulator.WalkingState>(updateContext);
        }

        void State_Leaving_Update(UpdateContext updateContext)
        {
            this.MoveTryFallToGround(updateContext);
        }
    }
}
