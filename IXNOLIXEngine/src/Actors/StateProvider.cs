using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// Base of everything that runs a state machine (every Actor). A state is a nested class
    /// deriving from State; its behaviour is the provider's methods named State_X_Kind, where X is
    /// the state class name without its "State" suffix and Kind is a MethodTable field (BeginState,
    /// Update, EndState, AnimationTriggers, ...), or methods marked [StateMethod]. A kind the state
    /// class has no method for comes from its base state class. There is one State instance per
    /// provider type and state type, holding the methods bound for that provider type.
    /// </summary>
    public abstract class StateProvider
    {
        public class State
        {
            /// <summary>
            /// The provider type's methods for this state; set once when the instance is made.
            /// </summary>
            public Actor.MethodTable methodTable;

            public readonly bool loopAnimation;

            public State() : this(true)
            {
            }

            public State(bool loopAnimation)
            {
                this.loopAnimation = loopAnimation;
            }

            public override string ToString()
            {
                return GetType().Name;
            }
        }

        public interface IHaveSymbol
        {
            string Symbol { get; }
        }

        #region State instances

        private static readonly Dictionary<Type, Dictionary<Type, State>> statesByProvider = new Dictionary<Type, Dictionary<Type, State>>();

        public static TState GetState<TProvider, TState>() where TProvider : StateProvider where TState : State, new()
        {
            return (TState)GetState(typeof(TProvider), typeof(TState));
        }

        public static State GetState(Type providerType, Type stateType)
        {
            lock (statesByProvider)
            {
                Dictionary<Type, State> states;
                if (!statesByProvider.TryGetValue(providerType, out states))
                    statesByProvider.Add(providerType, states = new Dictionary<Type, State>());

                State state;
                if (!states.TryGetValue(stateType, out state))
                {
                    state = (State)Activator.CreateInstance(stateType, true);
                    state.methodTable = CreateMethodTable(providerType, stateType);
                    states.Add(stateType, state);
                }
                return state;
            }
        }

        public TState GetState<TState>() where TState : State, new()
        {
            return (TState)GetState(GetType(), typeof(TState));
        }

        /// <summary>
        /// The instances of every concrete state class nested in the provider type or its bases.
        /// </summary>
        public static List<State> GetAllStatesFor(Type providerType)
        {
            var result = new List<State>();
            for (Type t = providerType; t != null && typeof(StateProvider).IsAssignableFrom(t); t = t.BaseType)
            {
                foreach (Type nested in t.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic).OrderBy(n => n.Name, StringComparer.Ordinal))
                {
                    if (typeof(State).IsAssignableFrom(nested) && !nested.IsAbstract && !nested.ContainsGenericParameters
                            && nested.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        result.Add(GetState(providerType, nested));
                }
            }
            return result;
        }

        /// <summary>
        /// Every state instance of every provider type in this assembly, in a fixed order (provider
        /// type name, then as GetAllStatesFor lists them), followed by any made on demand for a state
        /// class nested elsewhere.
        /// </summary>
        public static IEnumerable<State> AllStateInstances
        {
            get
            {
                var seen = new HashSet<State>();
                var result = new List<State>();
                var providerTypes = typeof(StateProvider).Assembly.GetTypes()
                        .Where(t => typeof(StateProvider).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                        .OrderBy(t => t.FullName, StringComparer.Ordinal);
                foreach (Type providerType in providerTypes)
                    foreach (State state in GetAllStatesFor(providerType))
                        if (seen.Add(state))
                            result.Add(state);

                lock (statesByProvider)
                {
                    foreach (var provider in statesByProvider.OrderBy(p => p.Key.FullName, StringComparer.Ordinal))
                        foreach (var state in provider.Value.OrderBy(s => s.Key.FullName, StringComparer.Ordinal))
                            if (seen.Add(state.Value))
                                result.Add(state.Value);
                }
                return result;
            }
        }

        #endregion

        #region Method binding

        private static Type FindMethodTableType(Type providerType)
        {
            for (Type t = providerType; t != null; t = t.BaseType)
            {
                Type tableType = t.GetNestedType("MethodTable", BindingFlags.Public | BindingFlags.NonPublic);
                if (tableType != null && typeof(Actor.MethodTable).IsAssignableFrom(tableType))
                    return tableType;
            }
            return typeof(Actor.MethodTable);
        }

        /// <summary>
        /// "PunchState" names its methods "State_Punch_...".
        /// </summary>
        private static string StateName(Type stateType)
        {
            string name = stateType.Name;
            return name.EndsWith("State", StringComparison.Ordinal) && name.Length > "State".Length ? name.Substring(0, name.Length - "State".Length) : name;
        }

        private static Actor.MethodTable CreateMethodTable(Type providerType, Type stateType)
        {
            var methodTable = (Actor.MethodTable)Activator.CreateInstance(FindMethodTableType(providerType));
            ProviderMethods methods = GetProviderMethods(providerType);

            foreach (FieldInfo field in methodTable.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                    continue;

                MethodInfo method = null;
                for (Type s = stateType; method == null && s != typeof(State) && typeof(State).IsAssignableFrom(s); s = s.BaseType)
                    method = methods.Find(s, field.Name);

                if (method != null || !field.IsDefined(typeof(AlwaysNullCheckedAttribute), false))
                    field.SetValue(methodTable, BindOpen(method, field.FieldType)); // with no method: does nothing, so callers need no null check
            }

            return methodTable;
        }

        /// <summary>
        /// The state methods a provider type has, its own or inherited; a method declared nearer the
        /// provider type hides one of the same name or binding in a base.
        /// </summary>
        private class ProviderMethods
        {
            public readonly Dictionary<string, KeyValuePair<MethodInfo, int>> byName = new Dictionary<string, KeyValuePair<MethodInfo, int>>();
            public readonly Dictionary<Tuple<Type, string>, KeyValuePair<MethodInfo, int>> byAttribute = new Dictionary<Tuple<Type, string>, KeyValuePair<MethodInfo, int>>();

            public MethodInfo Find(Type stateType, string kind)
            {
                KeyValuePair<MethodInfo, int> named, bound;
                bool hasNamed = byName.TryGetValue("State_" + StateName(stateType) + "_" + kind, out named);
                bool hasBound = byAttribute.TryGetValue(Tuple.Create(stateType, kind), out bound);
                if (hasBound && (!hasNamed || bound.Value >= named.Value))
                    return bound.Key;
                return hasNamed ? named.Key : null;
            }
        }

        private static readonly Dictionary<Type, ProviderMethods> methodsByProvider = new Dictionary<Type, ProviderMethods>();

        private static ProviderMethods GetProviderMethods(Type providerType)
        {
            ProviderMethods methods;
            if (methodsByProvider.TryGetValue(providerType, out methods))
                return methods;

            methods = new ProviderMethods();
            int depth = 0;
            if (providerType != typeof(StateProvider))
            {
                ProviderMethods baseMethods = GetProviderMethods(providerType.BaseType);
                foreach (var entry in baseMethods.byName)
                    methods.byName.Add(entry.Key, entry.Value);
                foreach (var entry in baseMethods.byAttribute)
                    methods.byAttribute.Add(entry.Key, entry.Value);
                for (Type t = providerType; t != typeof(StateProvider); t = t.BaseType)
                    depth++;

                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (MethodInfo method in providerType.GetMethods(flags))
                {
                    if (method.Name.StartsWith("State_", StringComparison.Ordinal))
                        methods.byName[method.Name] = new KeyValuePair<MethodInfo, int>(method, depth);
                    foreach (StateMethodAttribute attribute in method.GetCustomAttributes<StateMethodAttribute>(false))
                        methods.byAttribute[Tuple.Create(attribute.state, attribute.type.ToString())] = new KeyValuePair<MethodInfo, int>(method, depth);
                }
            }

            methodsByProvider.Add(providerType, methods);
            return methods;
        }

        private static readonly Dictionary<Tuple<MethodInfo, Type>, Delegate> boundMethods = new Dictionary<Tuple<MethodInfo, Type>, Delegate>();

        /// <summary>
        /// Makes a delegate of the method table's type (self first, then the method's own
        /// parameters) that calls the method on self. A null method gives a delegate that does
        /// nothing and returns the default value.
        /// </summary>
        private static Delegate BindOpen(MethodInfo method, Type delegateType)
        {
            Delegate bound;
            var key = Tuple.Create(method, delegateType);
            if (boundMethods.TryGetValue(key, out bound))
                return bound;

            MethodInfo invoke = delegateType.GetMethod("Invoke");
            Type[] parameterTypes = invoke.GetParameters().Select(p => p.ParameterType).ToArray();

            var dynamicMethod = new DynamicMethod(method != null ? method.Name : "NoStateMethod", invoke.ReturnType, parameterTypes, typeof(StateProvider).Module, true);
            ILGenerator il = dynamicMethod.GetILGenerator();
            if (method != null)
            {
                if (method.GetParameters().Length != parameterTypes.Length - 1)
                    throw new InvalidOperationException(method.DeclaringType + "." + method.Name + " does not match " + delegateType.Name);

                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Castclass, method.DeclaringType);
                for (int i = 1; i < parameterTypes.Length; i++)
                    il.Emit(OpCodes.Ldarg, (short)i);
                il.Emit(method.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, method);
            }
            else if (invoke.ReturnType != typeof(void))
            {
                LocalBuilder result = il.DeclareLocal(invoke.ReturnType);
                il.Emit(OpCodes.Ldloca, result);
                il.Emit(OpCodes.Initobj, invoke.ReturnType);
                il.Emit(OpCodes.Ldloc, result);
            }
            il.Emit(OpCodes.Ret);

            bound = dynamicMethod.CreateDelegate(delegateType);
            boundMethods.Add(key, bound);
            return bound;
        }

        #endregion
    }
}
