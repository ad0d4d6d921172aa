/*
 * Marker attribute with no data that can mark only methods.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    [AttributeUsage(AttributeTargets.Method)]
    public class PriorityAttribute : Attribute { }
}
