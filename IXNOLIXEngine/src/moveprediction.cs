/*
 * Supports predicting where a character's moves reach. PredictionStart is a point, facing and tick
 * whose Offset and Grounded return shifted copies, and MoveAttempt records a chosen move and where
 * it starts. MovePrediction turns a state into an AnimationPlayer through the state's symbol. It
 * builds InitialConditions either in world coordinates or relative to the character. It then
 * passes both, with a danger buffer or aim setup, to GetPrediction.
 */
namespace IXNOLIX.Engine {
    using Pixel3D;
    using Actors;
    using Controllers;
    using AI;
    using Pixel3D.Animations;
    using Microsoft.Xna.Framework;

    public struct PredictionStart {
        public Point position;
        public bool facingLeft;
        public int tick;

        /// <summary>
        /// Converts the Position with ToWorldZero and delegates to the Point constructor.
        /// </summary>
        public PredictionStart(Position position, bool facingLeft, int tick = 0) : this(position.ToWorldZero, facingLeft, tick) { }

        public PredictionStart(Point position, bool facingLeft, int tick = 0) {
            this.position = position;
            this.facingLeft = facingLeft;
            this.tick = tick;
        }
        
        /// <summary>
        /// The x offset is mirrored when facing left, so positive x always means forward. For
        /// example, facing left at X=100, Offset(5, 0) gives X=95, while y and ticks are added as
        /// given.
        /// </summary>
        public PredictionStart Offset(int x, int y, int ticks = 0) {
            return new PredictionStart {
                position = new Point {
                    X = this.position.X + (this.facingLeft ? -x : x),
                    Y = this.position.Y + y
                },
                facingLeft = this.facingLeft,
                tick = this.tick + ticks
            };
        }
        
        /// <summary>
        /// Only Y is replaced; X, facing and tick carry over.
        /// </summary>
        public PredictionStart Grounded(int groundY) => new PredictionStart {
            position = new Point {
                X = this.position.X,
                Y = groundY
            },
            facingLeft = this.facingLeft,
            tick = this.tick
        };
    }

    public class MoveAttempt {
        public MoveTable moveTable;
        public int moveIndex;
        public Position startPosition;
        public int startFrame;
        public bool facingLeft;
        public Aim aim;
    }

    public static unsafe partial class MovePrediction {
        public static readonly Bounds defaultGrabBounds = new Bounds(-10, -10 + 31, 0, 20);
        public const int FadeOutTime = 90;
        public const int DefaultThrowPredictTime = 45;

        private static AnimationPlayer HelperGetAnimationPlayerForStateWithSymbol(
            Actor owner,
            StateProvider.IHaveSymbol stateWithSymbol
        ) {
            // The tag starts from the state's symbol, and the owner adds its context tags before
            // the animation set lookup. A new player then starts that animation from its
            // beginning.
            var animationSetEntranceTag = new TagSet(stateWithSymbol.Symbol);
            animationSetEntranceTag = owner.AddContextTo(animationSetEntranceTag);
            return new AnimationPlayer(owner.animationSet[animationSetEntranceTag]);
        }

        private static bool HelperTryGetAnimationPlayerForState(
            Actor owner,
            StateProvider.State state,
            out AnimationPlayer player
        ) {
            // A state without a symbol has no animation to predict, so this reports false with a
            // default player.
            if (!(state is StateProvider.IHaveSymbol stateWithSymbol)) {
                player = default(AnimationPlayer);
                return false;
            }
            player = HelperGetAnimationPlayerForStateWithSymbol(owner, stateWithSymbol);
            return true;
        }

        public static void GetMovePredictionLive(
            Character owner,
            int tickOffset,
            WorldPhysics physics,
            Definitions definitions,
            byte* dangerBuffer,
            AimSetup* aim = null) {
            var state = owner.CurrentState;
            // Live prediction is skipped entirely for states that carry no symbol.
            if (!(state is StateProvider.IHaveSymbol))
                return;
            // Passing relative: false keeps the conditions in world coordinates.
            var initialConditions = new InitialConditions(owner, physics, relative: false);
            var slideVelocity = owner.slideX;
            var player = owner.currentAnimation;
            // The current animation is ticked once first, so prediction begins at the next tick,
            // matching the 1 + tickOffset start.
            player.Tick();
            // Start at tick 1, which is the next tick.
            GetPrediction(owner, state, ref initialConditions, player, slideVelocity, 1 + tickOffset, definitions, dangerBuffer, aim);
        }

        public static void GetPredictionForState(
           Character owner,
           StateProvider.State state,
           ref InitialConditions initialConditions,
           int tick,
           Definitions definitions,
           AimSetup* aim
        ) {
            if (!HelperTryGetAnimationPlayerForState(owner, state, out var player))
                return;

            // extract the slide speed, if available (otherwise default `0`)
            var slideVelocity = 0;
            // Only a running attack with SlideStop slides. Its run slide velocity is negated when
            // facing left, and every other state slides at 0.
            if (state is Character.RunningAttackState runningAttackState && runningAttackState.SlideStop) {
                slideVelocity = owner.GetMoveRate().GetRunSlideVelocity256();
                if (initialConditions.facingLeft)
                    slideVelocity = -slideVelocity;
            }
            // State predictions pass no danger buffer, so their results go through the aim setup
            // only.
            GetPrediction(owner, state, ref initialConditions, player, new PackedVelocity(slideVelocity), tick, definitions, prereadDangerBuffer: null, aim: aim);
        }

        public static PredictionStart GetPredictionForEffectAnimation(AnimationPlayer animationPlayer, PredictionStart start, byte* dangerBuffer, AimSetup* aim) {
            // Forwards the player's current frame and tick, so the effect prediction resumes
            // mid-animation instead of restarting.
            return GetPredictionForEffectAnimation(animationPlayer.animation, start, dangerBuffer, aim, animationPlayer.frame, animationPlayer.tick);
        }

        /// <summary>
        /// Captures the position, facing, ground, speed, vertical velocity and horizontal input
        /// that GetPrediction starts from.
        /// </summary>
        public struct InitialConditions {
            public Point position;
            public bool facingLeft;
            public int groundY;
            public Fraction speedX;
            public PackedVelocity velocityY;
            public int movementX;

            /// <summary>
            /// Uses the ground height that the owner reports from physics.
            /// </summary>
            public InitialConditions(Character owner, WorldPhysics physics, bool relative) : this(owner, owner.GroundHeight(physics), relative) { }

            public InitialConditions(Character owner, int groundHeight, bool relative) {
                // In relative mode the character is the origin and faces right, and groundY is an
                // offset from its Y. For example, ground 40 with Y 50 gives -10.
                if (relative) {
                    this.position = Point.Zero;
                    this.facingLeft = false;
                    this.groundY = groundHeight - owner.position.Y;
                } else {
                    this.position = owner.position.ToWorldZero;
                    this.facingLeft = owner.facingLeft;
                    // In world mode the ground height is shifted by the owner's Z, matching the
                    // ToWorldZero position.
                    this.groundY = groundHeight + owner.position.Z;
                }

                this.velocityY = owner.velocityY;
                var rate = owner.GetMoveRate();
                // Running selects the run speed, and otherwise the walk speed is used, even when
                // standing still.
                this.speedX = owner.didRun ? rate.runSpeedX : rate.walkSpeedX;

                // If we're making a relative test (AI) and the owning player is facing left,
                //    then we invert the movement so that walking towards the opponent moves the character to the left correctly.
                if (relative && owner.facingLeft)
                    this.movementX = -owner.movement.X;
                else
                    this.movementX = owner.movement.X;
            }
        }

        private const int incomingAttachmentRange = 19;
        private const int victimHitboxHalfWidth = 9;
    }
}
