/*
 * Describes one line of dialogue with display flags, an optional speaking actor and an optional
 * nested sub-dialogue; None is a shared empty instance.
 */
using System;
using Common;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.LocalData;
using fwd.rollback;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    public class Dialogue : IEquatable<Dialogue>
    {
        public bool Equals(Dialogue other)
        {
            // Equality compares only name, line and ignoreIfLineLastSpoken, plus sub recursively.
            // Suffix, the other flags and actor are ignored, so two dialogues that differ only in
            // those count as equal.
            return
                (other != null) &&
                (string.Equals(this.name, other.name)) &&
                (string.Equals(this.line, other.line)) &&
                (this.ignoreIfLineLastSpoken == other.ignoreIfLineLastSpoken) &&
                (this.sub == null ? other.sub == null : this.sub.Equals(other.sub));
        }

        public static readonly Dialogue None = new Dialogue();

        public string name;

        public string line;

        public string suffix;

        public bool nameIsInLine;

        public bool ignoreIfLineLastSpoken;

        public bool expires;

        public bool addPeriod;

        public bool addQuotes;

        public bool centred;

        public bool addCharm;

        public Actor actor;

        public Dialogue sub;
    }
}
