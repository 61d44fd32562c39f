using System;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Names a class in YAML data: the tag it is written under, and the base type whose slots
	/// may hold it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class YamlTypeMarkAttribute : Attribute
	{
		public readonly string name;
		public readonly Type baseType;

		public YamlTypeMarkAttribute(string name, Type baseType)
		{
			this.name = name;
			this.baseType = baseType;
		}
	}
}
