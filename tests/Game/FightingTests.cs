using System.Linq;
using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Story;
using Pixel3D;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The fighting jobs on the shipped character, weapon and projectile sets: their animations
    /// end, their attack frames strike what their masks reach, their attachment points hold what
    /// is grabbed.
    /// </summary>
    [Collection("Game")]
    public class FightingTests
    {
        readonly GameFixture fixture;
        public FightingTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>Player 1 (Kunio) on the quiet level, and a fighter (with no controller unless one is given) in front of them, facing them.</summary>
        GameStateManager PlayerAndFighter(out Character player, out Thug fighter, int distance, ControllerType controller = ControllerType.None)
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var uc = gsm.updateContext;
            GameFixture.Run(gsm, 60);
            player = uc.players[0];
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            fighter = Thug.Create(uc, player.position + new Position(distance, 0, 0), controller, Team.Evil);
            fighter.facingLeft = true;
            gsm.GameState.actors.Add(fighter);
            GameFixture.Run(gsm, 2);
            return gsm;
        }

        /// <summary>Punch hurts the fighter in reach; the punch and the hurt both end.</summary>
        [Fact]
        public void APunchHitsAndDamagesAFighter()
        {
            var gsm = PlayerAndFighter(out var player, out var fighter, 24);
            int stamina = fighter.stamina;

            GameFixture.Press(gsm, InputState.Punch);
            Assert.IsAssignableFrom<Character.IAmAttacking>(player.CurrentState);
            GameFixture.Run(gsm, 10);
            Assert.True(fighter.stamina < stamina);
            GameFixture.Run(gsm, 30);
            Assert.IsType<Ambulator.IdleState>(player.CurrentState);
            Assert.IsType<Ambulator.IdleState>(fighter.CurrentState);
        }

        /// <summary>A fighter the combat controller drives comes at the player and hurts them.</summary>
        [Fact]
        public void AComputerFighterAttacksThePlayer()
        {
            var gsm = PlayerAndFighter(out var player, out _, 90, ControllerType.Combat);
            int stamina = player.stamina;

            GameFixture.Run(gsm, 240);
            Assert.True(player.stamina < stamina);
        }

        /// <summary>
        /// The sparks of a fight (a blocked hit's, a landed hit's) end and leave the level: once the
        /// fighter is beaten none is left.
        /// </summary>
        [Fact]
        public void TheSparksOfAFightEndAndLeaveTheLevel()
        {
            var gsm = PlayerAndFighter(out var player, out var thug, 40, ControllerType.Combat);
            var actors = gsm.GameState.actors;
            bool sparked = false;
            for (int i = 0; i < 200 && actors.Contains(thug); i++)
            {
                if (!(thug.CurrentState is Character.IAmBeingKnockedDown || thug.CurrentState is Character.IAmDowned))
                {
                    GameFixture.Press(gsm, player.position.X > thug.position.X ? InputState.Left : InputState.Right);
                    GameFixture.Press(gsm, InputState.Punch);
                }
                GameFixture.Run(gsm, 8);
                sparked |= actors.Any(a => a is BlockSpark || a is HitSparkSmall);
            }
            Assert.DoesNotContain(thug, actors);
            Assert.True(sparked);
            GameFixture.Run(gsm, 30);
            Assert.Empty(actors.OfType<SimpleEffect>());
        }

        /// <summary>
        /// Grab takes hold of the fighter in reach; a downed fighter picked up is thrown with Kick,
        /// flies and lands away.
        /// </summary>
        [Fact]
        public void GrabHoldsAFighterAndAThrowSendsItFlying()
        {
            var gsm = PlayerAndFighter(out var player, out var fighter, 22);
            GameFixture.Press(gsm, InputState.Grab);
            GameFixture.Run(gsm, 10);
            Assert.IsType<Character.GrabCharacterState>(player.CurrentState);
            Assert.Same(fighter, player.HeldActor);
            Assert.IsType<Character.GrabbedState>(fighter.CurrentState);

            gsm = PlayerAndFighter(out player, out fighter, 24);
            gsm.GameState.FillUpdateContextNoInput(gsm.updateContext, true);
            fighter.KnockDown(gsm.updateContext, player);
            GameFixture.Run(gsm, 40);
            GameFixture.Press(gsm, InputState.Grab);
            GameFixture.Run(gsm, 10);
            Assert.Same(fighter, player.HeldActor);
            Position held = fighter.position;
            GameFixture.Press(gsm, InputState.Kick);
            GameFixture.Run(gsm, 40);
            Assert.Null(player.HeldActor);
            Assert.True(fighter.position.X > held.X + 30, "from " + held + " to " + fighter.position);
            Assert.IsAssignableFrom<Character.IAmDowned>(fighter.CurrentState);
        }

        /// <summary>
        /// The first hit the player blocks in the story, from a fighter the combat controller
        /// drives, turns into a block push with its tutorial pop-up; once the pop-up is closed the
        /// push ends with its animation and the player moves again.
        /// </summary>
        [Fact]
        public void ABlockPushEndsAndThePlayerMovesAgain()
        {
            var gsm = PlayerAndFighter(out var player, out _, 90, ControllerType.Combat);

            for (int i = 0; i < 240 && !(player.CurrentState is Character.BlockPushState); i++)
                GameFixture.Run(gsm, 1, InputState.Block);
            Assert.IsType<Character.BlockPushState>(player.CurrentState);
            GameFixture.Run(gsm, 120);
            GameFixture.Press(gsm, InputState.Punch);
            GameFixture.Run(gsm, 10);
            Assert.Null(gsm.GameState.currentLevelBehaviour.popupMenu);
            Assert.IsType<Ambulator.IdleState>(player.CurrentState);
            int x = player.position.X;
            GameFixture.Run(gsm, 20, InputState.Left);
            Assert.True(player.position.X < x - 10, "from " + x + " to " + player.position.X);
        }

        /// <summary>A bat picked up with Grab and thrown with Kick flies at the fighter and hurts it.</summary>
        [Fact]
        public void AWeaponPickedUpAndThrownHits()
        {
            var gsm = PlayerAndFighter(out var player, out var fighter, 100);
            gsm.GameState.FillUpdateContextNoInput(gsm.updateContext, true);
            var bat = Weapon.Create(gsm.updateContext, WeaponType.Bat, player.position + new Position(16, 0, 0));
            gsm.GameState.actors.Add(bat);
            int stamina = fighter.stamina;

            GameFixture.Press(gsm, InputState.Grab);
            GameFixture.Run(gsm, 20);
            Assert.Same(bat, player.HeldActor);
            GameFixture.Press(gsm, InputState.Kick);
            GameFixture.Run(gsm, 30);
            Assert.Null(player.HeldActor);
            Assert.True(fighter.stamina < stamina);
        }

        /// <summary>Glen's Hadouglen fires its projectile on its trigger; the shot flies into the fighter, hurts it and bursts.</summary>
        [Fact]
        public void AProjectileFiredByAMoveHitsAndDamages()
        {
            var gsm = PlayerAndFighter(out var player, out var fighter, 100);
            var uc = gsm.updateContext;
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            var glen = Glen.Create(uc, player.position + new Position(30, 0, 0), ControllerType.None, Team.Good);
            glen.facingLeft = false;
            gsm.GameState.actors.Add(glen);
            int stamina = fighter.stamina;

            glen.SetState<Glen.HadouglenState>(uc);
            GameFixture.Run(gsm, 8);
            Assert.Single(gsm.GameState.actors.OfType<Hadouglen>());
            GameFixture.Run(gsm, 50);
            Assert.True(fighter.stamina < stamina);
            Assert.Empty(gsm.GameState.actors.OfType<Hadouglen>());
            Assert.IsType<Ambulator.IdleState>(glen.CurrentState);
        }

        /// <summary>
        /// The effects set's animations that states wait on: the Warlock's air attack throws bats
        /// at its frame 2, and a burnt character stops burning, falls and lands.
        /// </summary>
        [Fact]
        public void TheWarlocksBatsFlyAndABurnEnds()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var uc = gsm.updateContext;
            gsm.GameState.ChangePlayer(uc, 0, fixture.Definitions.GetAnimationSet(CharacterType.Warlock, new UnsanitizedSkinIndex(0)));
            GameFixture.Run(gsm, 60);
            var warlock = (Warlock)uc.players[0];
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Run(gsm, 3);
            GameFixture.Press(gsm, InputState.Punch);
            Assert.IsType<Warlock.BattackState>(warlock.CurrentState);
            GameFixture.Run(gsm, 20);
            Assert.Contains(gsm.GameState.actors, a => a is Bats);

            GameFixture.Run(gsm, 120);
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            warlock.FireDamaged(uc, null);
            Assert.Equal("FireDamageState", warlock.CurrentState.GetType().Name);
            string[] states = Enumerable.Range(0, 60).Select(i => { GameFixture.Run(gsm, 1); return warlock.CurrentState.GetType().Name; }).ToArray();
            Assert.Contains("FireDamageFallingState", states);
            Assert.Contains("BounceState", states);
        }

        /// <summary>Tex's stick tornado, started as the move table starts it, plays its animation through three times before it ends.</summary>
        [Fact]
        public void TexsStickTornadoPlaysThrough()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var uc = gsm.updateContext;
            gsm.GameState.ChangePlayer(uc, 0, fixture.Definitions.tex);
            GameFixture.Run(gsm, 60);
            var tex = (Tex)uc.players[0];
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            tex.EquipWeapon(uc, WeaponType.Stick, false);
            GameFixture.Run(gsm, 2);
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            Assert.True(tex.TryGoToMoveDirectly(uc, System.Array.IndexOf(tex.GetMoveTable().internalName, "WeaponTornado"), null));
            string[] states = Enumerable.Range(0, 60).Select(i => { GameFixture.Run(gsm, 1); return tex.CurrentState.GetType().Name; }).ToArray();
            Assert.All(states.Take(30), state => Assert.Equal("WeaponTornadoState", state));
            Assert.Equal("IdleState", states.Last());
        }

        /// <summary>
        /// A story boss beaten by a player, once its last line is read, is unlocked for everyone
        /// and its defeat moves the story on: Purple Bee beaten in the alley lets Calvin appear.
        /// </summary>
        [Fact]
        public void BeatingABossUnlocksItAndMovesTheStoryOn()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var uc = gsm.updateContext;
            GameFixture.Run(gsm, 60);
            var player = uc.players[0];
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            var bee = PurpleBee.CreateBoss(uc, player.position + new Position(24, 0, 0), Team.Evil);
            bee.stamina = 1;
            gsm.GameState.actors.Add(bee);
            // Past the lines it opens with, a hit from the player finishes it.
            bee.GoToGeneralState(uc);
            GameFixture.Run(gsm, 2);
            bee.TakeDamage(uc, 10, player, true);
            for (int i = 0; i < 60 && !gsm.GameState.storyProgress.purpleBeeDefeatedInAlley; i++)
            {
                GameFixture.Press(gsm, InputState.Punch);
                GameFixture.Run(gsm, 10);
            }
            Assert.True(gsm.GameState.storyProgress.purpleBeeDefeatedInAlley);
            Assert.NotEqual(0ul, gsm.GameState.GetUnlockedForAnyoneBits() & CharacterType.PurpleBee.GetUnlockBit());
        }
    }
}
