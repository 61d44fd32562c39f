/*
 * Builds, once per process, a name-to-factory table for every concrete LevelBehaviour subclass in
 * this assembly. Each factory is a small emitted method that calls a public constructor directly,
 * so creating a behaviour by name costs one dictionary lookup and one delegate call.
 * CreateLevelBehaviour looks a name up there and falls back to a plain LevelBehaviour when the
 * name is null or unknown.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Reflection;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Levels
{
    public class CreateLevelBehaviourCache
    {
        private delegate LevelBehaviour CreateLevelBehaviourDelegate(Level level, UpdateContext context);

        /// <summary>
        /// Keyed by the simple type name, without namespace. If two types share a name, the one
        /// that GetTypes lists later replaces the earlier.
        /// </summary>
        private static Dictionary<string, CreateLevelBehaviourDelegate> cache;

        static CreateLevelBehaviourCache()
        {
            cache = new Dictionary<string, CreateLevelBehaviourDelegate>();

            // Every generated method takes (Level, UpdateContext), whatever constructor it ends up
            // calling, so all of them fit one delegate type.
            Type[] possibleSignature0 = new Type[]
            {
                typeof(Level),
                typeof(UpdateContext)
            };

            // Tried in this order, and the first match wins because of the break below. A type
            // with both (Level) and parameterless constructors is built through (Level).
            Type[][] signatures = new Type[][]
            {
                new Type[] { typeof(Level), typeof(UpdateContext) },
                new Type[] { typeof(UpdateContext) },
                new Type[] { typeof(Level) },
                new Type[] { }
            };

            foreach (Type type in typeof(CreateLevelBehaviourCache).Assembly.GetTypes())
            {
                // Only concrete subclasses qualify. LevelBehaviour itself is left out because the
                // fallback path creates it directly.
                if (typeof(LevelBehaviour).IsAssignableFrom(type) && type != typeof(LevelBehaviour) && !type.IsAbstract)
                {
                    foreach (Type[] signature in signatures)
                    {
                        ConstructorInfo constructor = type.GetConstructor(signature);
                        if (constructor != null)
                        {
                            DynamicMethod dynamicMethod = new DynamicMethod("Create_" + type.Name, typeof(LevelBehaviour), possibleSignature0, type);
                            
                            ILGenerator ilGenerator = dynamicMethod.GetILGenerator();
                            // Pushes only the arguments the chosen constructor takes, in its
                            // parameter order. An argument it doesn't take is simply never loaded.
                            foreach (Type expected in signature)
                            {
                                if (expected == typeof(Level))
                                {
                                    ilGenerator.Emit(OpCodes.Ldarg_0);
                                }
                                else if (expected == typeof(UpdateContext))
                                {
                                    ilGenerator.Emit(OpCodes.Ldarg_1);
                                }
                                else
                                {
                                    // The signature list above contains only Level and
                                    // UpdateContext, so this branch isn't taken for it.
                                    throw new InvalidOperationException();
                                }
                            }
                            ilGenerator.Emit(OpCodes.Newobj, constructor);
                            ilGenerator.Emit(OpCodes.Ret);

                            cache[type.Name] = (CreateLevelBehaviourDelegate)dynamicMethod.CreateDelegate(typeof(CreateLevelBehaviourDelegate));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The lookup is case-sensitive, since the dictionary uses the default string comparer. A
        /// null or unmatched name yields a base LevelBehaviour rather than an error.
        /// </summary>
        public static LevelBehaviour CreateLevelBehaviour(string behaviour, Level level, UpdateContext context)
        {
            if (behaviour == null)
                return new LevelBehaviour();

            CreateLevelBehaviourDelegate create;
            if (cache.TryGetValue(behaviour, out create))
            {
                return create(level, context);
            }
            return new LevelBehaviour();
        }
    }
}
