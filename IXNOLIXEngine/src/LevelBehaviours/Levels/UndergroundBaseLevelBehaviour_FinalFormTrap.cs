/*
 * A trap built on ManualDoor that registers physics only while closed or closing and draws nothing
 * while idle, paired with a shadow actor whose overrides only forward to Actor. The trap also
 * declares its own empty closing-state update.
 */
using IXNOLIX.Engine.Actors;
using Pixel3D;
using Pixel3D.Animations;
using NLog;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    public class UndergroundBaseFinalFormTrap : ManualDoor
    {


        public UndergroundBaseFinalFormTrap(AnimationSet animationSet) : base(animationSet) { }
        public UndergroundBaseFinalFormTrap(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // Any state other than closed or closing returns early, so base physics registration
            // happens only while the trap is shutting or shut.
            if (!this.IsClosed && !this.IsClosing)
            {
                return;
            }

            base.RegisterPhysics(updateContext);
        }

        /// <summary>
        /// Only forwards to ManualDoor's update; nothing is added per tick.
        /// </summary>
        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
        }

        public override void Draw(Pixel3D.Animations.DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            // If idle, we do not draw
            if (this.CurrentState is ManualDoor.IdleState)
            {
                return;
            }

            base.Draw(drawContext, tag, sp);
        }

        #region Manual Door: OVERRIDDEN States
        
        /// <summary>
        /// Empty per-tick handler for the closing state, so nothing extra happens each tick while
        /// closing.
        /// </summary>
        void State_Closing_Update(UpdateContext updateContext) {}
        #endregion
    }

    /// <summary>
    /// Each override only calls the base, so drawing and physics behave exactly as in Actor.
    /// </summary>
    public class UndergroundBaseFinalFormTrapShadow : Actor
    {
        public UndergroundBaseFinalFormTrapShadow(AnimationSet animationSet) : base(animationSet) { }
        public UndergroundBaseFinalFormTrapShadow(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
        {
            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            base.RegisterPhysics(updateContext);
        }

        public override void Draw(Pixel3D.Animations.DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            base.Draw(drawContext, tag, sp);
        }
    }

    
}
