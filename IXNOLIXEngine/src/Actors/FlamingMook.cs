/*
 * An Ambulator enemy that only walks (no climbing, jumping, running or double jump), uses the
 * default move rate and the shared character shadow, and hurts by touch. Every update, after its
 * normal movement, it tries to hit something with no owner and zero damage. Jump-falling, running
 * and falling all show the Default animation.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    public class FlamingMook : Ambulator
    {
        public override bool CanClimb { get { return false; } }
        public override bool CanJump { get { return false; } }
        public override bool CanRun { get { return false; } }
        public override bool CanDoubleJump { get { return false; } }

        /// <summary>
        /// Passed to TryHitSomething every tick; downed characters are removed from it each update
        /// before the hit attempt.
        /// </summary>
        readonly List<Actor> hitByContinousEffect = new List<Actor>();

        public FlamingMook(AnimationSet animationSet) : base(animationSet) { }
        public FlamingMook(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override void RegisterShadow(Pixel3D.Animations.ShadowCasterList shadowCasterList, Definitions definitions, Pixel3D.Animations.IDrawSmoothProvider sp)
        {
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), this.CurrentFrame.shadowOffset, facingLeft);
        }

        public override CharacterMoveRate GetMoveRate()
        {
            return DefaultCharacterMoveRate;
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // Walks backwards so RemoveAt does not shift entries still to be checked; entries that
            // are not Characters are kept.
            for (int i = hitByContinousEffect.Count - 1; i >= 0; i--)
            {
                Character character = hitByContinousEffect[i] as Character;
                if (character != null && character.CurrentState is Character.IAmDowned)
                {
                    hitByContinousEffect.RemoveAt(i);
                }
            }

            CombatFunctions.TryHitSomething(this, updateContext, null, 0, hitByContinousEffect, false, false, false);
        }

        void State_JumpFalling_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Default), updateContext);
        }

        void State_Running_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Default), updateContext);
        }

        void State_Falling_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Default), updateContext);
        }
    }
}
