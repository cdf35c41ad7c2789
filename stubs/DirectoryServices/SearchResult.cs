// Stand-in for System.DirectoryServices (Active Directory searches): the results of a
// DirectorySearcher, keyed by lower-case attribute names as on Windows.
using System;
using System.Collections;
using System.Globalization;

namespace System.DirectoryServices
{
	/// <summary>
	/// The entries one search found; Dispose lets them go.
	/// </summary>
	public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
	{
		internal void Add(SearchResult result)
		{
			InnerList.Add(result);
		}

		public void Dispose()
		{
			InnerList.Clear();
		}
	}

	/// <summary>
	/// One entry found by a search.
	/// </summary>
	public class SearchResult
	{
		private ResultPropertyCollection properties = new ResultPropertyCollection();

		public ResultPropertyCollection Properties
		{
			get { return properties; }
		}
	}

	/// <summary>
	/// An entry's attributes by name, in any case; a missing attribute gives an empty collection.
	/// </summary>
	public class ResultPropertyCollection
	{
		private Hashtable values = new Hashtable();

		internal void Add(string name, object[] list)
		{
			values[name.ToLower(CultureInfo.InvariantCulture)] = new ResultPropertyValueCollection(list);
		}

		public ResultPropertyValueCollection this[string name]
		{
			get
			{
				ResultPropertyValueCollection list = (ResultPropertyValueCollection)values[name.ToLower(CultureInfo.InvariantCulture)];
				return list == null ? new ResultPropertyValueCollection(new object[0]) : list;
			}
		}
	}

	/// <summary>
	/// The values of one attribute.
	/// </summary>
	public class ResultPropertyValueCollection : ReadOnlyCollectionBase
	{
		internal ResultPropertyValueCollection(object[] list)
		{
			InnerList.AddRange(list);
		}

		public object this[int index]
		{
			get { return InnerList[index]; }
		}
	}
}
