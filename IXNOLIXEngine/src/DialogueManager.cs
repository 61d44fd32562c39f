/*
 * Queues dialogue lines, at most ten, and plays them one at a time with a typewriter reveal. Ticks
 * is -1 while idle; a Tick call starts the next queued line only when idle, resets Ticks and Index
 * to 0, then advances Index one character every typeSpeed ticks until it reaches the computed
 * source length. Once typed, an expiring line is held for a speed-dependent number of ticks and
 * then set idle, which lets the next line start.
 */
using System;
using System.Collections.Generic;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine
{
    public class DialogueManager : IDialogueProvider
    {
        readonly Queue<Dialogue> dialogue = new Queue<Dialogue>();
        readonly List<Dialogue> reorderList = new List<Dialogue>();

        const int MaxQueueLength = 10;

        /// <summary>
        /// True when idle, or when every character of the current line, including name, suffix,
        /// period and quotes, has been revealed.
        /// </summary>
        public bool FinishedTyping
        {
            get
            {
                return Ticks == -1 || this.Index == this.sourceLength;
            }
        }

        public int Ticks { get; set; }

        public Dialogue CurrentLine { get; set; }

        public ushort Index { get; set; }

        int sourceLength;

        public DialogueManager()
        {
            this.Ticks = -1;
        }

        public bool HasPendingDialog
        {
            get
            {
                return this.dialogue.Count > 0;
            }
        }

        public bool FinishedAllDialog
        {
            get
            {
                return this.dialogue.Count == 0 && this.FinishedTyping && this.Ticks == -1;
            }
        }

        /// <summary>
        /// Checks only queued lines, not the line currently showing.
        /// </summary>
        public bool BossesAreTalking
        {
            get
            {
                foreach (Dialogue d in this.dialogue)
                    if (d.actor is Character cT && cT.IsBoss)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Dummy speakers always count as present; any other speaker must be the same object as one
        /// of the game state's actors.
        /// </summary>
        public bool IsDialogueActorStillHere(IXNOLIXGameState gameState, Dialogue d)
        {
            if (d.actor is Dummy)
                return true;

            foreach (var actor in gameState.actors)
                if (actor == d.actor)
                    return true;

            return false;
        }

        /// <summary>
        /// Returns the speaker of the first queued line that is a T, or null; the current line is
        /// not searched.
        /// </summary>
        public T GetDialogueActor<T>() where T : Actor
        {
            foreach (Dialogue d in this.dialogue)
                if (d.actor is T a)
                    return a;
            return default;
        }

        /// <summary>
        /// A null actor counts as finished. The actor's current line blocks until it is fully typed
        /// and has gone idle, and any queued line of theirs also blocks.
        /// </summary>
        public bool FinishedMyDialogue(Actor actor)
        {
            if (actor == null)
                return true;

            if (this.CurrentLine != null && this.CurrentLine.actor == actor)
                if (!this.FinishedTyping || this.Ticks != -1)
                    return false;

            foreach (Dialogue d in this.dialogue)
                if (d.actor == actor)
                    return false;

            return true;
        }

        /// <summary>
        /// When a dequeued entry is null, repeats the last spoken line, or comes from an actor no
        /// longer present, the method returns without ticking; CurrentLine keeps the old line and
        /// Ticks stays -1, so the next call tries the following entry.
        /// </summary>
        public void Tick(IXNOLIXGameState gameState, TypingSpeed typeSpeed)
        {
            if (this.dialogue.Count > 0 && this.FinishedTyping && this.Ticks == -1) // start typing
            {
                string lastLine = this.CurrentLine != null ? this.CurrentLine.line : null;

                Dialogue dialogue = this.dialogue.Dequeue();
                if (dialogue == null)
                    return;
                if (dialogue.ignoreIfLineLastSpoken && lastLine == dialogue.line)
                    return;
                if (dialogue.actor != null && !this.IsDialogueActorStillHere(gameState, dialogue))
                    return;

                this.CurrentLine = dialogue;

                this.sourceLength = this.GetSourceLength();

                this.Ticks = 0;
                this.Index = 0;
            }

            this.Tick((byte)typeSpeed);
        }

        public void Tick(UpdateContext updateContext, byte typeSpeed)
        {
            if (this.dialogue.Count > 0 && this.FinishedTyping && this.Ticks == -1) // start typing
            {
                string lastLine = this.CurrentLine ==  null ? null : this.CurrentLine.line;
                Dialogue dialogue = this.dialogue.Dequeue();
                if (dialogue == null)
                    return;
                if (dialogue.ignoreIfLineLastSpoken && lastLine == dialogue.line)
                    return;
                if (dialogue.actor != null && !this.IsDialogueActorStillHere(updateContext.GameState, dialogue))
                    return;

                this.CurrentLine = dialogue;

                // Speakers that have a name get a talking charm unless they are a Character with
                // no health; nameless speakers get none.
                if (this.CurrentLine.addCharm && this.CurrentLine.actor != null &&
                    updateContext != null && this.CurrentLine.addCharm)
                {
                    bool createCharm = this.CurrentLine.actor is IHaveAName;
                    Character c = this.CurrentLine.actor as Character;
                    if (createCharm)
                        if (c == null || !c.HasNoHealth)
                        {
                            Charm charm = Charm.Create(updateContext, this.CurrentLine.actor, CharmType.Talking, 300);
                            updateContext.Spawn(charm);
                        }
                }

                this.sourceLength = this.GetSourceLength();

                this.Ticks = 0;
                this.Index = 0;
            }

            this.Tick(typeSpeed);
        }

        /// <summary>
        /// Example with typeSpeed 3: Index rises every third tick, so a 20-character line takes 60
        /// ticks to type; then Ticks counts on and, since 3 is below 4, the line goes idle once
        /// Ticks passes 120. A line that does not expire keeps Ticks running, so no later line can
        /// start.
        /// </summary>
        void Tick(byte typeSpeed)
        {
            if (this.Ticks > -1)
                this.Ticks++;

            if (this.FinishedTyping)
            {
                int ticksToLive = this.CurrentLine == null ? 0 : this.GetPhraseExpirationTicks(typeSpeed);
                // after a certain amount of time, kill the line.
                if (this.CurrentLine != null && this.CurrentLine.expires && this.Ticks > ticksToLive)
                    this.Ticks = -1;
            }
            else if (this.Ticks >= typeSpeed) // advance dialogue index every typeSpeed ticks.
            {
                this.Index++;
                this.Ticks = 0;
            }
        }

        int GetSourceLength()
        {
            // Counts every character the reveal walks through. Example: line "Hi", name "Bo",
            // suffix "x", period and quotes give 2 + 2 + 2 + 1 + 1 + 1 + 2 = 11.
            int length = this.CurrentLine.line == null ? 0 : this.CurrentLine.line.Length;
            if (!string.IsNullOrWhiteSpace(this.CurrentLine.name))
            {
                length += this.CurrentLine.name.Length;
                length += 2; // parentheses
            }
            if (!string.IsNullOrWhiteSpace(this.CurrentLine.suffix))
            {
                length++;
                length += this.CurrentLine.suffix.Length;
            }
            if (this.CurrentLine.addPeriod)
                length++;
            if (this.CurrentLine.addQuotes)
                length += 2;
            return length;
        }

        /// <summary>
        /// Higher typeSpeed values hold finished lines for less time: 6 and up gives 60 ticks, 4 or
        /// 5 gives 90, anything lower gives 120.
        /// </summary>
        public int GetPhraseExpirationTicks(byte typeSpeed)
        {
            if (typeSpeed >= 6)
                return 60;
            if (typeSpeed >= 4)
                return 90;
            return 120;
        }

        /// <summary>
        /// CurrentLine is kept, so the repeat check still compares against it; setting Ticks to -1
        /// makes FinishedTyping true at once.
        /// </summary>
        public void Clear()
        {
            this.Ticks = -1;
            this.dialogue.Clear();
        }

        /// <summary>
        /// When the queue is full the oldest lines are dropped, so the newest entry is always kept.
        /// </summary>
        public void Add(Dialogue entry)
        {
            while (this.dialogue.Count >= MaxQueueLength)
                this.dialogue.Dequeue();
            this.dialogue.Enqueue(entry);
        }

        /// <summary>
        /// Drains the queue into the reused reorder list and re-queues every line not spoken by the
        /// actor, keeping their order; the current line is left alone.
        /// </summary>
        public void Clear(Actor actor)
        {
            this.reorderList.Clear();
            while (this.dialogue.Count > 0)
                this.reorderList.Add(this.dialogue.Dequeue());
            // ..except that dialogue.
            foreach (Dialogue di in this.reorderList)
                if (di.actor != actor)
                    this.dialogue.Enqueue(di);
        }

        /// <summary>
        /// Null sorts after any line and lines from the same speaker compare equal; otherwise
        /// non-boss speakers sort before bosses, since false is less than true.
        /// </summary>
        public class DialogueComparer : IComparer<Dialogue>
        {
            public readonly static DialogueComparer Instance = new DialogueComparer();

            public int Compare(Dialogue x, Dialogue y)
            {
                if (x == null)
                    return 1;
                if (y == null)
                    return -1;
                if (x.actor == y.actor)
                    return 0;
                bool xBoss = x.actor is Character cx && cx.IsBoss;
                bool yBoss = y.actor is Character cy && cy.IsBoss;
                return xBoss.CompareTo(yBoss);
            }
        }
    }
}
