/*
 * Makes the shopkeeper and the shim layout of this shop level change together on a timer.
 * BeginLevel caches the ShopKeeper actor. On its first call, and again each time
 * updateContext.TimeElapsed(lastGlitchStartedAt, 300) holds, BeforeUpdate draws a new
 * glitchSequence and, unless the keeper is in YesState, switches his animation to the matching tag
 * set. TryGetShimPosition reads the same glitchSequence, so the shims shown follow the latest pick
 * even when the animation switch was skipped.
 */
using System;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
    sealed class Merlins : DojoBehaviour, IAmActTwoContent
    {
        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.Unknown; }
        }

        protected override byte Index
        {
            get { return 3; }
        }

        protected override string Symbol
        {
            get { return Symbols.Merlins; }
        }

        #endregion

        #region Privates

        /// <summary>
        /// A value of -1 means nothing has been picked yet, which forces a pick on the first
        /// BeforeUpdate. After that it holds the frameCounter of the last pick.
        /// </summary>
        private int lastGlitchStartedAt = -1;
        /// <summary>
        /// Ranges from 0 to 4. The shim tag shown is glitchSequence + 1, so 0 selects tag 1 and 4
        /// selects tag 5.
        /// </summary>
        private byte glitchSequence = 0;
        private ShopKeeper shopkeeper;

        #endregion

        #region Methods

        public override void BeginLevel(
            UpdateContext updateContext,
            Level previousLevel,
            string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Cached once per level start. BeforeUpdate dereferences it with no null check, so the
            // level needs a ShopKeeper actor.
            shopkeeper = GetActor<ShopKeeper>(updateContext, true);
        }

        public override void BeforeUpdate(
            UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // At regular intervals randomly assign a new glitch sequence
            if (lastGlitchStartedAt == -1 || (lastGlitchStartedAt > -1 && updateContext.TimeElapsed(lastGlitchStartedAt, 300)))
            {
                lastGlitchStartedAt = updateContext.GameState.frameCounter;

                // Next(0, 5) feeds the switch below. Its cases 0 to 4 map to the empty tag set and
                // to Symbols.One through Symbols.Four.
                glitchSequence = (byte)updateContext.random.Next(0, 5);

                // The timer and glitchSequence still advance while the keeper is in YesState. Only
                // his animation is left alone.
                if (!(shopkeeper.CurrentState is ShopKeeper.YesState))
                {
                    switch (glitchSequence)
                    {
                        case 0:
                            shopkeeper.SetAnimation(TagSet.Empty, updateContext);
                            break;
                        case 1:
                            shopkeeper.SetAnimation(new TagSet(Symbols.One), updateContext);
                            break;
                        case 2:
                            shopkeeper.SetAnimation(new TagSet(Symbols.Two), updateContext);
                            break;
                        case 3:
                            shopkeeper.SetAnimation(new TagSet(Symbols.Three), updateContext);
                            break;
                        case 4:
                            shopkeeper.SetAnimation(new TagSet(Symbols.Four), updateContext);
                            break;
                    }
                }
            }
        }

        public override bool TryGetShimPosition(
            int i,
            IXNOLIX.Engine.Levels.Shim shim,
            out Pixel3D.Position position)
        {
            // Only the out position from the base call is kept. Its return value is replaced by
            // the tag test below.
            base.TryGetShimPosition(i, shim, out position);

            if (shim.tag == 0) return true;
            // Example: with glitchSequence 2, shims tagged 0 or 3 are accepted and shims tagged 1,
            // 2, 4 or 5 are rejected.
            if (shim.tag != glitchSequence + 1) return false;

            return true;

        }

        #endregion
    }
}
