/*
 * Looks up a character's state by its Symbol. On the first lookup for each concrete character
 * type, it builds a symbol-to-state table and caches it in a static dictionary shared by all
 * instances.
 */
using System;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors
{
    public abstract partial class Character
    {
        /// <summary>
        /// Keyed by the runtime type from GetType(), so each subclass gets its own table.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, StateProvider.State>> statesBySymbol = new Dictionary<Type, Dictionary<string, StateProvider.State>>();

        /// <summary>
        /// This character type's state whose Symbol is the symbol (the most derived class's, where
        /// several have it), or null.
        /// </summary>
        public StateProvider.State GetStateBySymbol(string symbol)
        {
            Dictionary<string, StateProvider.State> states;
            // The lock covers both the lookup and the building, so the table for a type is built
            // only once; the finished table is then only read.
            lock (statesBySymbol)
            {
                if (!statesBySymbol.TryGetValue(GetType(), out states))
                {
                    states = new Dictionary<string, StateProvider.State>();
                    foreach (StateProvider.State state in GetAllStatesFor(GetType()))
                    {
                        var withSymbol = state as IHaveSymbol;
                        // States without IHaveSymbol, or with a null Symbol, are skipped; for a
                        // repeated Symbol, the first state that GetAllStatesFor yields is kept.
                        if (withSymbol != null && withSymbol.Symbol != null && !states.ContainsKey(withSymbol.Symbol))
                            states.Add(withSymbol.Symbol, state);
                    }
                    statesBySymbol.Add(GetType(), states);
                }
            }

            StateProvider.State result;
            // An unknown symbol leaves result null; a null symbol makes TryGetValue throw.
            states.TryGetValue(symbol, out result);
            return result;
        }
    }
}
