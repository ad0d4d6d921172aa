using System;
using System.IO.Compression;
using System.Linq;

namespace Galmeria.Phoenix
{
    /// <summary>
    /// Used to mark Contract classes to be sent to and from session.
    /// Class properties must also be tagged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class SessionDataContractAttribute : Attribute {}
}
