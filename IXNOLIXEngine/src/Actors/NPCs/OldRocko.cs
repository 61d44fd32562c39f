/*
 * Defines Old Rocko as a kingpin with its own definition, the slowest run speed of the three, a
 * single jump and a three-line defeat exchange. When it becomes winded, the story flag is set and
 * the lines are queued.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public sealed class OldRocko : Kingpin
    {
        #region-------- Constructors --------
        public OldRocko(AnimationSet animationSet) : base(animationSet) {}
        /// <summary>
        /// Built from level data, it starts idle.
        /// </summary>
        public OldRocko(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext, false);
        }

        #endregion
        #region-------- Public Methods --------

        public static OldRocko Create(UpdateContext updateContext, Position position)
        {
            return CharacterFactory.Kingpin<OldRocko>(updateContext, position, 
                new [] { updateContext.GameState.definitions.oldRocko, });
        }

        #endregion
        #region-------- Winded Methods --------

        protected override void KingpinWasDefeated(UpdateContext updateContext)
        {
            updateContext.GameState.storyProgress.oldRockoDefeated = true;
    
            // Uses the catcher when it is a Character, otherwise the first player.
            var firstPlayer = (whoDefeatedMe as Character) ?? LevelBehaviour.GetFirstPlayer(updateContext);

            LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.OldRocko, Symbols.Caught),
                firstPlayer, true);

            // The middle line swaps the two parties, with the player passed first and tagged
            // Player, so the three lines go kingpin, player, kingpin.
            LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.OldRocko, Symbols.Caught, Symbols.Player),
                this, true);

            LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.OldRocko, Symbols.Caught, Symbols.Two),
                firstPlayer, true);
        }
        #endregion
        #region-------- Static --------

        /// <summary>
        /// Run speed 15/8 is the lowest among the kingpins. The other speeds match Old Ivan and Old
        /// Tex.
        /// </summary>
        static readonly CharacterMoveRate OldRockoMoveRate = 
            new CharacterMoveRate
            {
                walkSpeedX = new Fraction(3, 2),
                walkSpeedZ = new Fraction(2, 3),
                runSpeedX = new Fraction(15, 8),
                runSpeedZ = new Fraction(1, 2),
            };

        #endregion

        public override CharacterMoveRate GetMoveRate()
        {
            return OldRockoMoveRate;
        }

        public override bool CanJump
        {
            get { return true; }
        }

        /// <summary>
        /// Can jump but not double jump.
        /// </summary>
        public override bool CanDoubleJump
        {
            get { return false; }
        }
    }
}
