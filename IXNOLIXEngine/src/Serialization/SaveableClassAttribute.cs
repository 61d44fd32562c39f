using System;

namespace IXNOLIX.Engine.Saving
{
	/// <summary>
	/// Marks a class whose instances may be saved as part of the game state.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class SaveableClassAttribute : Attribute { }
}
