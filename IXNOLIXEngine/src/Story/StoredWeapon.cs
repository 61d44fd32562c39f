/*
 * Immutable value holding a weapon's type, position and facing, with equality and hashing over all
 * three fields, so two instances with the same fields compare equal.
 */
using System;

using Pixel3D;

namespace IXNOLIX.Engine.Story
{
	public struct StoredWeapon:IEquatable<StoredWeapon>
	{
		public readonly WeaponType type;
		public readonly Position position;
		public readonly bool facingLeft;

		public StoredWeapon(WeaponType type, Position position, bool facingLeft)
		{
			this.type = type;
			this.position = position;
			this.facingLeft = facingLeft;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))	return false;
			// Only a boxed StoredWeapon can match; any other type returns false before the fields
			// are compared.
			return obj is StoredWeapon && Equals((StoredWeapon) obj);
		}

		public bool Equals(StoredWeapon other)
		{
			return facingLeft == other.facingLeft && position.Equals(other.position) && type == other.type;
		}

		public override int GetHashCode()
		{
			// Multiplying by 397 and xoring mixes the fields in order; unchecked lets the product
			// wrap instead of throwing on overflow.
			unchecked
			{
				int hashCode = facingLeft.GetHashCode();
				hashCode = (hashCode*397) ^ position.GetHashCode();
				hashCode = (hashCode*397) ^ (byte) type;
				return hashCode;
			}
		}

		public static bool operator ==(StoredWeapon left, StoredWeapon right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(StoredWeapon left, StoredWeapon right)
		{
			return !left.Equals(right);
		}
	}
}
