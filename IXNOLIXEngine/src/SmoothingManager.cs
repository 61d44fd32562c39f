/*
 * Hides position jumps caused by re-simulating actors. BeforePrediction records each actor's type,
 * smoothing identifiers, position and current decayed offset; AfterPrediction matches the
 * re-simulated actors to those records and stores the jump as an offset keyed by actor reference.
 * Update shrinks a shared decay factor each tick, eases grounded offsets and copies each root
 * actor's offset onto everything connected or stacked on it. GetOffset scales the offset by decay
 * for drawing and sorting. BeforePrediction must run before AfterPrediction, since the saved lists
 * are the only link between them.
 */
using System;
using System.Collections.Generic;
using Common;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
	public class SmoothingManager : IDrawSmoothProvider, ISortSmoothProvider
	{
		#region BeforePrediction saved fields

		/// <summary>
		/// Parallel lists: index i in each describes the same recorded actor, and savedUsed lets a
		/// record match at most one actor.
		/// </summary>
		private readonly List<Type> savedTypes = new List<Type>();
		private readonly List<SmoothingIdentifiers> savedIdentifiers = new List<SmoothingIdentifiers>();
		private readonly List<Position> savedPositions = new List<Position>();
		private readonly List<Vector3> savedOffsets = new List<Vector3>();
		private readonly List<bool> savedUsed = new List<bool>();

		private void ClearSaved()
		{
			this.savedTypes.Clear();
			this.savedIdentifiers.Clear();
			this.savedPositions.Clear();
			this.savedOffsets.Clear();
			this.savedUsed.Clear();
		}

		#endregion

		#region DO YOUR THING

		/// <summary>
		/// Keyed by reference identity, so distinct actor instances always get separate entries.
		/// </summary>
		readonly Dictionary<object, Vector3> activeOffsets = new Dictionary<object, Vector3>(ReferenceEqualityComparer<object>.Instance);

		float decay; // 0f -> 1f

		internal void BeforePrediction(List<Actor> actors)
		{
			ClearSaved();
			for(int i = 0; i < actors.Count; i++)
			{
				this.savedTypes.Add(actors[i].GetType());
				this.savedIdentifiers.Add(actors[i].GetSmoothingIdentifier());
				this.savedPositions.Add(actors[i].position);

				Vector3 offset;
				this.activeOffsets.TryGetValue(actors[i], out offset);

				// The offset is saved at its current decayed size, so a new jump adds to what is
				// still visible on screen.
				this.savedOffsets.Add(offset * decay);

				this.savedUsed.Add(false);
			}
		}

		internal void AfterPrediction(List<Actor> actors)
		{
			foreach(var actor in actors)
			{
				Type actorType = actor.GetType();
				var actorIdentifiers = actor.GetSmoothingIdentifier();
				var actorPosition = actor.position;

				for(int i = 0; i < this.savedTypes.Count; i++)
				{
					// A record matches on runtime type and both identifier fields; the first
					// unused match wins.
					if(this.savedUsed[i] || actorType != this.savedTypes[i] || actorIdentifiers.type != this.savedIdentifiers[i].type || actorIdentifiers.id != this.savedIdentifiers[i].id)
						continue;

					Position savedPosition = this.savedPositions[i];

					Vector3 currentAsVector3 = new Vector3(actorPosition.X, actorPosition.Y, actorPosition.Z);
					Vector3 savedAsVector3 = new Vector3(savedPosition.X, savedPosition.Y, savedPosition.Z);


					// Points from the new position back to the saved one, so drawing with it shows
					// the actor where it was.
					Vector3 offset = savedAsVector3 - currentAsVector3;
					if(offset.LengthSquared() > 80*80) // Don't do offsets where it's longer than 80px
						continue;

					offset += this.savedOffsets[i];
					if(offset.LengthSquared() > 100*100) // Don't do offsets where it's longer than 100px
						continue;
					this.activeOffsets.Add(actor, offset);
					this.savedUsed[i] = true;
					break;
				}
			}

			// Connected actors take the offset of the head of their IncomingConnection chain, or
			// lose theirs if the head has none, so a chain moves as one.
			foreach(var actor in actors)
			{
				Actor incomingConnection = actor.IncomingConnection;
				if(incomingConnection != null)
				{
					Actor next;
					while((next = incomingConnection.IncomingConnection) != null)
					{
						incomingConnection = next;
					}

					Vector3 offset;
					if(activeOffsets.TryGetValue(incomingConnection, out offset))
					{
						activeOffsets[actor] = offset;
					}
					else
					{
						activeOffsets.Remove(actor);
					}
				}
			}

			// Any stored offset restarts decay at full strength, which also rescales offsets kept
			// from earlier.
			if(activeOffsets.Count > 0)
				decay = 1f;

			ClearSaved();
		}

		internal void Update(UpdateContext lastUpdateContext)
		{
			// Decay falls by a factor and a fixed step: 1 becomes 0.942 after one tick and drops
			// to zero or below on the 39th Update, which clears every offset.
			this.decay *= 0.95f;
			this.decay -= 0.008f;

			if(decay <= 0f)
			{
				this.Clear();
				return;
			}

			foreach(var actor in lastUpdateContext.GameState.actors)
			{
				Vector3 offset;
				if(!activeOffsets.TryGetValue(actor, out offset))
					continue;

				// Grounded actors lose one unit of positive Y offset per tick; Math.Max stops at
				// zero, so a negative Y offset becomes zero at once.
				bool isGrounded = false;
				var bat = actor as IXNOLIX.Engine.Actors.Ambulator;
				if(bat != null)
				{
					if(bat.OnGround)
						isGrounded = true;
				}


				var pa = actor as IXNOLIX.Engine.Actors.PhysicsActor;
				if(pa != null)
				{
					if(pa.onGround)
						isGrounded = true;
				}

				if(isGrounded)
				{
					offset = new Vector3(offset.X, Math.Max(0f, offset.Y - 1f), offset.Z);
					activeOffsets[actor] = offset;
				}
			}
		
			foreach (var actor in lastUpdateContext.GameState.actors)
			{
				// Only actors with no stack parent and no incoming connection start a walk; one
				// without a stored offset passes a zero vector down.
				var parent = lastUpdateContext.physics.GetStackParent(actor);
				if(parent==null && actor.IncomingConnection==null)
				{
					Vector3 offset;
					activeOffsets.TryGetValue(actor, out offset);

					RecursiveSetChildrenOffsets (actor, lastUpdateContext, offset);
				}
			}
		}


		/// <summary>
		/// Depth-first copy of one offset along OutgoingConnection links and stack children,
		/// overwriting whatever each descendant held.
		/// </summary>
		private void RecursiveSetChildrenOffsets(Actor actor, UpdateContext lastUpdateContext, Vector3 offset)
		{
			{
				
				if (actor.OutgoingConnection != null)
				{
					activeOffsets[actor.OutgoingConnection] = offset;
					RecursiveSetChildrenOffsets (actor.OutgoingConnection, lastUpdateContext, offset);

				}
				var children = lastUpdateContext.physics.GetStackChildren (actor);
				foreach (var child in children)
				{
					activeOffsets[child] = offset;
					RecursiveSetChildrenOffsets (child, lastUpdateContext, offset);
				}
			}

		}

		public void Clear()
		{
			this.decay = 0f;
			this.activeOffsets.Clear();
		}

		#endregion

		#region implement the interfaces

		/// <summary>
		/// Scaled by decay and truncated per axis; e.g. an X offset of 10 at decay 0.05 gives 0.5,
		/// cast to 0.
		/// </summary>
		public Position GetOffset(object owner)
		{
			Vector3 offset;
			if(!activeOffsets.TryGetValue(owner, out offset))
				return Position.Zero;

			offset *= decay;
			return new Position((int)offset.X, (int)offset.Y, (int)offset.Z);
		}

		#endregion
	}
}
