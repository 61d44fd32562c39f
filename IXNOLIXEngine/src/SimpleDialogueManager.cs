/*
 * Types out one dialogue line at a time. Tick moves Index forward one character every typeSpeed
 * ticks. Once the line is fully typed, an expiring line is cleared after a delay that depends on
 * typeSpeed.
 */
using System;

namespace IXNOLIX.Engine
{
	/// Default dialogue manager implementation.
	public class SimpleDialogueManager : IDialogueProvider
	{
		public void Tick(UpdateContext updateContext, byte typeSpeed)
		{
			if(Ticks > -1)
				Ticks++;
			if(!FinishedTyping)
			{
				// Example: typeSpeed 3 advances one character every 3 ticks, so a 10-character
				// line finishes after 30 ticks; if the line expires, it clears once Ticks passes
				// 120.
				if(Ticks >= typeSpeed)
				{
					Index++;
					Ticks = 0;
				}
			}
			else if(CurrentLine != null
			        && CurrentLine.expires
			        && Ticks > GetPhraseExpirationTicks(typeSpeed)) {
				Ticks = -1;
			}
		}

		public void Clear()
		{
			Ticks = -1;
		}
		
		public void Add(Dialogue dialogue)
		{
			this.CurrentLine = dialogue;
			
			Ticks = 0;
			Index = 0;
		}
		
		/// <summary>
		/// -1 means idle or cleared, which also counts as finished typing.
		/// </summary>
		public int Ticks { get; set; }
		public bool FinishedTyping
		{
			get
			{
				// A null line counts as length 0, so it reads as already typed.
				int len = CurrentLine == null ? 0 : this.CurrentLine.line.Length;
				return Ticks == -1 || Index == len;
			}
		}
		public ushort Index { get; set; }
		public Dialogue CurrentLine { get; set; }
		
		public bool HasPendingDialog { get; set; }

		public int GetPhraseExpirationTicks(byte typeSpeed)
		{
			// The slower the type speed, the faster the dialogue expires
			if(typeSpeed >= 6)
				return 60;
			
			if(typeSpeed >= 4)
				return 90;
			
			return 120;
		}
	}
}
