/*
 * Inserts an item into an array directly after the element whose ProgramId property equals
 * ProgramId.autophone, returning a new array. The property is read by reflection, so any element
 * type with a ProgramId property works.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal static class ArrayHelper
    {
        public static T[] AddAfterAutophone<T>(T[] array, T item)
        {
            List<T> list = array.ToList();
            int index = IndexOfAutophone(list);
            // No autophone element, or T has no ProgramId property, returns the input array
            // itself. Otherwise [A, autophone, B] becomes [A, autophone, item, B].
            if (index == -1)
            {
                return array;
            }
            if (index == list.Count - 1)
            {
                list.Add(item);//Add at the end since it is already at the end
            }
            else
            {
                list.Insert(index + 1, item);
            }
            return list.ToArray();
        }

        private static int IndexOfAutophone<T>(List<T> list)
        {
            // The check uses the declared type T, while GetProgramId reads the property from each
            // element's runtime type.
            if (typeof(T).GetProperty("ProgramId") == null) { return -1; }
            return list.FindIndex(x => GetProgramId(x) == ProgramId.autophone);
        }

        private static ProgramId GetProgramId<T>(T obj)
        {
            return (ProgramId)obj.GetType().GetProperty("ProgramId").GetValue(obj);
        }
    }
}
