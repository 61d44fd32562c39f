/*
 * Builds, once per process, a name-to-factory table for Actor types in this assembly that have a
 * public (Thing, UpdateContext) constructor. Each entry is an emitted method that passes both
 * arguments straight to that constructor. CreateThing looks the name up and invokes the factory.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Reflection;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Levels
{
    public static class CreateThingCache
    {
        private delegate Actor CreateThingDelegate(Thing thing, UpdateContext context);

        /// <summary>
        /// Keyed by simple type name. A later type with the same name overwrites an earlier one.
        /// </summary>
        private static Dictionary<string, CreateThingDelegate> cache;

        static CreateThingCache()
        {
            cache = new Dictionary<string,CreateThingDelegate>();

            Type[] signature = new Type[]
            {
                typeof(Thing),
                typeof(UpdateContext)
            };

            foreach (Type type in typeof(CreateThingCache).Assembly.GetTypes())
            {
                // Types without a matching public constructor are skipped and get no entry.
                if (typeof(Actor).IsAssignableFrom(type))
                {
                    ConstructorInfo constructor = type.GetConstructor(signature);
                    if (constructor != null)
                    {
                        DynamicMethod dynamicMethod = new DynamicMethod("Create_" + type.Name, typeof(Actor), signature, type);
                        
                        ILGenerator ilGenerator = dynamicMethod.GetILGenerator();
                        ilGenerator.Emit(OpCodes.Ldarg_0);
                        ilGenerator.Emit(OpCodes.Ldarg_1);
                        ilGenerator.Emit(OpCodes.Newobj, constructor);
                        ilGenerator.Emit(OpCodes.Ret);

                        cache[type.Name] = (CreateThingDelegate)dynamicMethod.CreateDelegate(typeof(CreateThingDelegate));
                    }
                }
            }
        }

        /// <summary>
        /// Unlike level behaviours there is no fallback. An unknown name throws
        /// KeyNotFoundException, and a null name throws ArgumentNullException from the dictionary.
        /// </summary>
        public static Actor CreateThing(string behaviour, Thing thing, UpdateContext context)
        {
            return cache[behaviour](thing, context);
        }
    }
}
