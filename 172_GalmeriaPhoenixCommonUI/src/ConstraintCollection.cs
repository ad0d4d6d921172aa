/*
 * Named subclass of List<Constraint> that adds no members.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public class ConstraintCollection : List<Constraint>
    {
    }
}
