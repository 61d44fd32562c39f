/*
 * Money is a pickup that carries an integer value, and its animation is picked from tags derived
 * from that value. SpawnMoneyExplosion splits a total into denominations and spawns each piece as
 * a flying Money through SpawnMoney, which also picks a coin or bill animation set. When a player
 * collects a piece, the value goes to the player's controller, achievement tracking is updated if
 * a tracker exists, the piece is destroyed, a sound plays, and a crime is registered unless the
 * reason is NoCrime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors
{
    public class Money : Pickup
    {
        private int value;
        private WantedFor reason;

        public Money(AnimationSet animationSet, int value)
            : base(animationSet)
        {
            SetValue(value);
        }

        /// <summary>
        /// The field must be set before GetAnimationTags runs, because the tags are derived from
        /// it.
        /// </summary>
        private void SetValue(int value)
        {
            this.value = value;
            TagSet tags = GetAnimationTags();
            this.currentAnimation = new AnimationPlayer(this.animationSet[tags]);
        }

        private bool IsBill
        {
            get
            {
                // Pieces of 500 or more count as bills, and OnHitGround leaves their animation
                // unchanged.
                return this.value >= 500;
            }
        }

        private TagSet GetAnimationTags()
        {
            // Checks run in order. 500 gives D5 and 1000 gives D10. Any other value from 200 to
            // 999 gives Gold, so 700 and 300 are Gold. Everything else, such as 100 or 1500, gets
            // only the Money tag.
            return this.value == 500 ? new TagSet(new String[] { Symbols.Money, Symbols.D5 }) :
                   this.value == 1000 ? new TagSet(new String[] { Symbols.Money, Symbols.D10 }) :
                   this.value >= 200 && this.value < 1000 ? new TagSet(new String[] { Symbols.Money, Symbols.Gold }) :
                   new TagSet(new string[] { Symbols.Money });
        }

        public static Money SpawnMoney(UpdateContext updateContext, Int32 value, Position position, WantedFor reason)
        {
            var definitions = updateContext.GameState.definitions;

            // This threshold is 300, so a 300 piece uses the bill set while a 200 piece uses the
            // coin set.
            AnimationSet animationSet = (value >= 300) ? definitions.bill
                                                       : definitions.coin;

            Money money = new Money(animationSet, value);
            money.position = position;
            money.reason = reason;
            updateContext.Spawn(money);
            return money;
        }

        private static void SpawnMoneyFlying(UpdateContext updateContext, Int32 value, Position position, WantedFor reason)
        {
            Money money = SpawnMoney(updateContext, value, position, reason);
            money.SendFlying(updateContext);
        }

        public static void SpawnMoneyExplosion(Int32 value, UpdateContext updateContext, Position position, WantedFor reason, Boolean coinsOnly = false)
        {
            // Each pass greedily takes the largest denomination that fits. For example, 1235
            // spawns 1000, 200, 25 and 10. With coinsOnly set, 1000, 700 and 300 are skipped. A
            // remainder below 10 still spawns a 5, so 3 spawns one 5 and ends the loop at -2.
            while (value > 0)
            {
                if (!coinsOnly && (value - 1000) >= 0)         { value -= 1000; SpawnMoneyFlying(updateContext, 1000, position, reason); }
                else if (!coinsOnly && (value - 700) >= 0)     { value -= 700; SpawnMoneyFlying(updateContext, 700, position, reason); }
                else if (!coinsOnly && (value - 300) >= 0)     { value -= 300; SpawnMoneyFlying(updateContext, 300, position, reason); }
                else if ((value - 200) >= 0)                   { value -= 200; SpawnMoneyFlying(updateContext, 200, position, reason); }
                else if ((value - 100) >= 0)                   { value -= 100; SpawnMoneyFlying(updateContext, 100, position, reason); }
                else if ((value - 50) >= 0)                    { value -= 50;  SpawnMoneyFlying(updateContext, 50, position, reason); }
                else if ((value - 25) >= 0)                    { value -= 25;  SpawnMoneyFlying(updateContext, 25, position, reason); }
                else if ((value - 10) >= 0)                    { value -= 10;  SpawnMoneyFlying(updateContext, 10, position, reason); }
                else                                           { value -= 5;   SpawnMoneyFlying(updateContext, 5, position, reason); }
            }
        }

        protected override void OnHitGround(UpdateContext updateContext)
        {
            if (this.IsBill == false)
            {
                // The Land tag is added to the value's own tags, so the landing animation matches
                // the denomination.
                TagSet tags = new TagSet(this.GetAnimationTags(), Symbols.Land);
                this.currentAnimation = new AnimationPlayer(this.animationSet[tags]);
            }
        }

        protected override void PlayerDidPickUp(UpdateContext updateContext, Character player)
        {
            // The cast throws InvalidCastException if the player's controller is not a
            // PlayerController.
            PlayerController playerController = (PlayerController)player.controller;

            playerController.AddMoney(this.value);

            // The tracker may be null, and achievement registration is skipped when it is.
            if (updateContext.achievementTracker != null)
            {
                // Register amount of money player has:
                updateContext.achievementTracker.RegisterTotalMoneyCollected(updateContext, player.GetPlayerIndex(), playerController.Money / 100.0f);
            }

            updateContext.Destroy(this);

            updateContext.PlayCueWorld(CueName.CoinPickupSound, this);

            // The reason stored at spawn decides whether picking up this piece counts as a crime.
            if (this.reason != WantedFor.NoCrime)
            {
                updateContext.GameState.RegisterCrime(updateContext, this, reason);
            }
        }
    }
}
