/*
 * Gathers the assemblies defining five chosen types into one static array, resolved during type
 * initialization.
 */
using System.Reflection;
using Pixel3D;
using SerializeXNATypes;

namespace IXNOLIX.Engine
{
    public static class EngineSerialization
    {
        /// <summary>
        /// Types sharing an assembly yield duplicate entries.
        /// </summary>
        public static readonly Assembly[] serializeAssemblies = new Assembly[]
        {
			// The engine
			Assembly.GetAssembly(typeof(IXNOLIXGameState)),
			Assembly.GetAssembly(typeof(Pixel3D.Position)),
			Assembly.GetAssembly(typeof(Common.GlobalInput.Input)),

            // References to other libraries
            Assembly.GetAssembly(typeof(SerializeIgnoreXNA)),
			Assembly.GetAssembly(typeof(fwd.rollback.InputState))
        };
    }
}
