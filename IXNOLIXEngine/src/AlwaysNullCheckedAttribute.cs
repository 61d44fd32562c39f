using System;
using Microsoft.Xna.Framework.Content;
using IXNOLIX.Engine.Story;
using YamlDotNet.RepresentationModel;
using Pixel3D;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// Use this attribute to mark fields you always want to pass to ResolveDeserialized that can't be readonly.
    /// Note that the alternative is to assign a default instance of the given type, which needs to then not be
    /// overridden by the Resource Manager. This is only used for Referenced types, so it isn't a serious replacement.
    /// </summary>
    /// <remarks>
    /// Really, this just makes the behavior more precise.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class AlwaysNullCheckedAttribute : Attribute { }
}
