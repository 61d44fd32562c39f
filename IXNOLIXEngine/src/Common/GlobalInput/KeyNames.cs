using System;
using Microsoft.Xna.Framework.Input;

namespace Common.GlobalInput
{
    /// <summary>
    /// The name of each key, indexed by the key's value.
    /// </summary>
    public static class KeyNames
    {
        public static readonly string[] names = CreateNames();

        static string[] CreateNames()
        {
            var result = new string[256];
            foreach (Keys key in Enum.GetValues(typeof(Keys)))
                result[(int)key] = key.ToString();
            return result;
        }
    }
}
