using System.Collections;
using System.Collections.Generic;

namespace TelraTia.Extensions
{
	public static class ArrayListExtensions
	{
		public static List<T> ToList<T>(this ArrayList arrayList)
		{
			List<T> list = new List<T>(arrayList.Count);
			for (int i = 0; i < arrayList.Count; i++)
			{
				list.Add((T)arrayList[i]);
			}
			return list;
		}
	}
}
