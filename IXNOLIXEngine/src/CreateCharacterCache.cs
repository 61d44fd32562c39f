using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    public static class CreateCharacterCache
    {
        private delegate Character CreateCharacterDelegate(AnimationSet animationSet);

        private static Dictionary<string, CreateCharacterDelegate> cache = new Dictionary<string, CreateCharacterDelegate>();

        /// <summary>
        /// Runs once, on first use of the class. Only the Engine assembly is searched, and only
        /// public constructors taking a single AnimationSet are found.
        /// </summary>
        static CreateCharacterCache()
        {
            // 1) Go over all the types in the Engine assembly via reflection.
            // 2) For types that derive from Character,
            // 3) we'll look for the 1-arg constructor that takes an AnimationSet.
            // 4) Since C# disallows calling constructors polymorphically like this, and reflection isn't fast,
            // 5) we build a delegate which basically just calls the constructor (if applicable; we verify this with the
            //    type argument).
            // 6) Voila!

            Type[] types = new Type[] { typeof(AnimationSet) };
            foreach (Type characterType in typeof(CreateCharacterCache).Assembly.GetTypes())
            {
                if (typeof(Character).IsAssignableFrom(characterType) && !characterType.IsAbstract)
                {
                    ConstructorInfo constructorInfo = characterType.GetConstructor(types);
                    if (constructorInfo != null)
                    {
                        // Tying the dynamic method to characterType lets the emitted code call
                        // that type's constructor without visibility checks.
                        DynamicMethod dynamicMethod = new DynamicMethod("Create_" + characterType.Name,
                            typeof(Character), types, characterType);
                        var ilGenerator = dynamicMethod.GetILGenerator();

                        // Load the first argument (AnimationSet) on the stack
                        ilGenerator.Emit(OpCodes.Ldarg_0);

                        // Call the constructor
                        ilGenerator.Emit(OpCodes.Newobj, constructorInfo);

                        // Return the result; it needs to stay on the stack
                        ilGenerator.Emit(OpCodes.Ret);

                        // Keyed by short type name, so a later type with the same Name replaces an
                        // earlier one.
                        cache[characterType.Name] =
                            (CreateCharacterDelegate)dynamicMethod.CreateDelegate(typeof(CreateCharacterDelegate));
                    }
                }
            }
        }

        public static Character CreateCharacter(AnimationSet animationSet)
        {
            // Throws KeyNotFoundException for an unknown behaviour; check HasCharacter first.
            return cache[animationSet.behaviour](animationSet);
        }

        public static bool HasCharacter(AnimationSet animationSet)
        {
            return cache.ContainsKey(animationSet.behaviour);
        }

        /// <summary>
        /// Returns a snapshot in dictionary order, with no guaranteed ordering.
        /// </summary>
        public static string[] GetCharacterList()
        {
            string[] array = new string[cache.Count];
            cache.Keys.CopyTo(array, 0);
            return array;
        }
    }
}
