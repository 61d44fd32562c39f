/*
 * Defines Old Tex as a kingpin with its own definition, a mid-range run speed, a single jump and
 * one defeat line. Entering the winded state records the defeat in the story and queues that line.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public sealed class OldTex : Kingpin
    {
        #region-------- Constructors --------
        public OldTex(AnimationSet animationSet) : base(animationSet) { }
        /// <summary>
        /// Built from level data, it starts idle.
        /// </summary>
        public OldTex(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext, false);
        }

        #endregion
        #region-------- Public Methods --------

        public static OldTex Create(UpdateContext updateContext, Position position)
        {
            return CharacterFactory.Kingpin<OldTex>(updateContext, position, 
                new [] { updateContext.GameState.definitions.oldTex, });
        }

        #endregion
        #region-------- Winded Methods --------

        protected override void KingpinWasDefeated(UpdateContext updateContext)
        {
            updateContext.GameState.storyProgress.oldTexDefeated = true;

            // The catcher is used when it is a Character, and otherwise the first player.
            var firstPlayer = (whoDefeatedMe as Character) ?? LevelBehaviour.GetFirstPlayer(updateContext);

            // Unlike the other two kingpins, Old Tex queues only one caught line.
            LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.OldTex, Symbols.Caught),
                firstPlayer, true);

        }
        #endregion
        #region-------- Static --------

        /// <summary>
        /// Run speed 17/8 falls between Old Rocko's 15/8 and Old Ivan's 19/8.
        /// </summary>
        static readonly CharacterMoveRate OldTexMoveRate = 
            new CharacterMoveRate
            {
                walkSpeedX = new Fraction(3, 2),
                walkSpeedZ = new Fraction(2, 3),
                runSpeedX = new Fraction(17, 8),
                runSpeedZ = new Fraction(1, 2),
            };

        #endregion

        public override CharacterMoveRate GetMoveRate()
        {
            return OldTexMoveRate;
        }

        public override bool CanJump
        {
            get { return true; }
        }

        public override bool CanDoubleJump
        {
            get { return false; }
        }
    }
}
