using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using System;

namespace IXNOLIX.Engine
{
    public enum ArenaMode : byte
    {
        /// <summary>
        /// First come, first served
        /// </summary>
        Marathon,
        /// <summary>
        /// Everyone gets a turn before rotating
        /// </summary>
        RoundRobin,
        /// <summary>
        /// All players get randomly assigned
        /// </summary>
        Random,
        //First player to enter assign the other player(s)
        Manual
    }

    [Flags]
    public enum ArenaModifiers : byte
    {
        None = 0,
        Enemies = 1 << 0,
        Weapons = 1 << 1,
        Drops = 1 << 2,
        All = Enemies | Weapons | Drops,
        /// <summary>
        /// What the setup menu sets to switch modifiers on; BeforeBeginLevel rolls the flags for
        /// each level from then on.
        /// </summary>
        RandomizedTutorial = All,
        /// <summary>
        /// Three flags give 8 combinations, 0 to 7. 8 is also the next free bit, so a new flag at 1
        /// &lt;&lt; 3 would equal Count.
        /// </summary>
        Count = 8
    }

    /// <summary>
    /// Per-player arena summary held as a value type, so assigning it copies every field.
    /// </summary>
    public struct ArenaPlayerInfo
    {
        public bool isAlive;
        public CharacterType characterType;
        public Pixel3D.Animations.AnimationSet animationSet;
        public string playerName;
        public Position position;
        public byte height;
    }

    public enum CapsuleLayout
    {
        One,
        OneOne,
        OneOneOne,
        OneOneOneOne,
        OneTwo,
        OneOneTwo,
        OneTwoOne,

        Two,
        TwoOne,
        TwoTwo,
        TwoOneOne,

        Three,
        ThreeOne,

        OneThree,
        Four
    }
}
