/*
 * Defines Old Ivan as a kingpin whose character-specific parts are its definition, its movement
 * speeds, its jumping abilities and its defeat dialogue. When it is caught and becomes winded, the
 * story records the defeat and three lines are queued in order.
 */
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public sealed class OldIvan : Kingpin
    {
        #region-------- Constructors --------
        public OldIvan(AnimationSet animationSet) : base(animationSet) { }
        /// <summary>
        /// Built from level data, it starts idle.
        /// </summary>
        public OldIvan(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext, false);
        }

        #endregion
        #region-------- Public Methods --------

        public static OldIvan Create(UpdateContext updateContext, Position position)
        {
            return CharacterFactory.Kingpin<OldIvan>(updateContext, position, 
                new [] { updateContext.GameState.definitions.oldIvan, });
        }

        #endregion
        #region-------- Winded Methods --------

        protected override void KingpinWasDefeated(UpdateContext updateContext)
        {
            updateContext.GameState.storyProgress.oldIvanDefeated = true;

            // The dialogue partner is the catcher when that is a Character. Otherwise, including
            // when no catcher is recorded, it is the first player.
            var firstPlayer = (whoDefeatedMe as Character) ?? LevelBehaviour.GetFirstPlayer(updateContext);

            // All three lines are cued with this kingpin first and the partner second, using the
            // tags One, Two and Three in turn.
            LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.OldIvan, Symbols.Caught, 
                Symbols.One), firstPlayer, true);

            LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.OldIvan, Symbols.Caught,
                Symbols.Two), firstPlayer, true);

            LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.OldIvan, Symbols.Caught,
                Symbols.Three), firstPlayer, true);
        }
        #endregion
        #region-------- Static --------

        /// <summary>
        /// Its run speed of 19/8 is the highest of the three kingpins, against 17/8 for Tex and
        /// 15/8 for Rocko. Walk speeds and Z run speed are the same for all three.
        /// </summary>
        static readonly CharacterMoveRate OldIvanMoveRate = 
            new CharacterMoveRate
            {
                walkSpeedX = new Fraction(3, 2),
                walkSpeedZ = new Fraction(2, 3),
                runSpeedX = new Fraction(19, 8),
                runSpeedZ = new Fraction(1, 2),
            };

        #endregion

        public override bool CanJump
        {
            get { return true; }
        }

        /// <summary>
        /// Of the three kingpins, only Old Ivan can double jump.
        /// </summary>
        public override bool CanDoubleJump
        {
            get { return true; }
        }

        public override CharacterMoveRate GetMoveRate()
        {
            return OldIvanMoveRate;
        }
    }
}
