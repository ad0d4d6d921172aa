/*
 * Adapts a caller-supplied comparison function to both the non-generic and generic comparer
 * interfaces, so one function can drive either kind of sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
	/// <summary>
	///     Implemented as a comparer that uses the given function internally during the comparing.
	/// </summary>
	public class ClientComparer : IComparer, IComparer<IClientData>
	{
		private readonly Func<IClientData, IClientData, int> compFunc;

		public ClientComparer(Func<IClientData, IClientData, int> compFunc)
		{
			if (compFunc == null)
			{
				throw new ArgumentException("Invalid compare function", nameof(compFunc));
			}

			this.compFunc = compFunc;
		}

		public int Compare(object x, object y)
		{
			// The as casts turn any argument that is not IClientData into null, so the function
			// must cope with null inputs.
			return Compare(x as IClientData, y as IClientData);
		}

		public int Compare(IClientData x, IClientData y)
		{
			return compFunc.Invoke(x, y);
		}
	}
}
