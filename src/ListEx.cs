/*
 * Adds to List<T> a Contains overload that treats an item as present when the given IComparer
 * returns zero for it, and falls back to default equality when no comparer is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TeltaTia
{
	public class ListEx<T> : List<T>
	{
		public bool Contains(T item, IComparer comparer)
		{
			if (comparer != null)
				return Exists(x => comparer.Compare(x, item) == 0);
			else
				return base.Contains(item);
		}
	}
}
