/*
 * A marker attribute that can be placed on any target and repeated. Both constructors discard
 * their arguments, so only the attribute's presence carries meaning.
 */
namespace Galmeria.Phoenix 
{
    using System;

    [AttributeUsage (AttributeTargets.All, AllowMultiple = true)]
    public class ZENTATRAObsoleteAttribute : Attribute
    {
        public ZENTATRAObsoleteAttribute() : base() { }
        public ZENTATRAObsoleteAttribute(string reason) : base() { }
    }
}
