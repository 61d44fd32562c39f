/*
 * Scores a target point for fromCharacter with integer squared distances on the X/Z plane only.
 * GetRating walks the actors list once. It returns int.MaxValue as soon as a qualifying character
 * stands across the straight path to the point. Otherwise the score rises from 0 as the nearest
 * qualifying character gets closer to the point.
 */
using IXNOLIX.Engine.Actors;
namespace IXNOLIX.Engine.AI
{
	public static class PersonalSpace
	{
		public static int GetRating(Actors.Character fromCharacter, Actors.Character toCharacter, int targetPositionX, int targetPositionZ, int radius, int targetingOffset, System.Collections.Generic.List<Actor> actors)
		{
			int dx = (targetPositionX - fromCharacter.position.X), dz = (targetPositionZ - fromCharacter.position.Z);
			int maxDistanceSquared = dx * dx + dz * dz;
			// Clamped to 1 so the projection divisions below cannot divide by zero when the target
			// is fromCharacter's own spot.
			if (maxDistanceSquared <= 0)
				maxDistanceSquared = 1;
			// Starts at radius squared, so characters farther than radius from the target add
			// nothing to the score.
			int nearestCharacterDistanceSquared = radius * radius;

			foreach (var otherCharacter in actors)
			{
				if (object.ReferenceEquals(otherCharacter, fromCharacter) || object.ReferenceEquals(otherCharacter, toCharacter))
					continue;

				var character2 = otherCharacter as Actors.Character;
				if (character2 != null && TeamHelpers.WillDamage(character2.team, fromCharacter.team))
				{
					{
						int rx = targetPositionX - character2.position.X, rz = targetPositionZ - character2.position.Z;

						int otherDistanceSquared = rx * rx + rz * rz;
						if (otherDistanceSquared < nearestCharacterDistanceSquared)
							nearestCharacterDistanceSquared = otherDistanceSquared;
					}

					int awayX = (character2.position.X - fromCharacter.position.X), awayZ = (character2.position.Z - fromCharacter.position.Z);
					int distanceSquared = awayX * awayX + awayZ * awayZ;

					int dotProduct = awayX * dx + awayZ * dz;
					// Skips characters behind fromCharacter, beyond the target by more than the
					// allowance, or already within radius of fromCharacter.
					if (dotProduct < 0 || distanceSquared >= maxDistanceSquared + radius * radius * 2 || distanceSquared < radius * radius)
						continue;

					if (toCharacter != null)
					{
						int targetX = (toCharacter.position.X - character2.position.X), targetZ = (toCharacter.position.Z - character2.position.Z);
						int targetDistanceSquared = targetX * targetX + targetZ * targetZ;

						// Integer division: a targetingOffset of 9 gives a half-width of 4, so
						// only characters within 4 of toCharacter are ignored.
						if (targetDistanceSquared < (targetingOffset / 2) * (targetingOffset / 2))
							continue;
					}

					// Okay, this 'character2' is a candidate to choose instead of this character.
					int scale = (dx * dotProduct / maxDistanceSquared);
					int scaleZ = (dz * dotProduct / maxDistanceSquared);

					// scale/scaleZ project the offset onto the path, and this subtracts to get the
					// perpendicular gap. E.g. radius 2, path (10,0), other at (5,1): dot 50,
					// projection (5,0), gap (0,-1), 1 < 4 so blocked.
					var hitdx = (scale - awayX);
					var hitdz = (scaleZ - awayZ);

					var hitboxDistanceSquared = (hitdx * hitdx + hitdz * hitdz);
					if (hitboxDistanceSquared < radius * radius)
					{
						return int.MaxValue;
					}
				}
			}

			{
				// no contestors...
				return radius * radius - nearestCharacterDistanceSquared;
			}
		}
	}
}
