/*
 * Adds an in-place Sort to ObservableCollection that reorders items with Move calls rather than
 * rebuilding the collection.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace TalvaTec
{
	public static class Extensions
	{
		public static void Sort<T>(this ObservableCollection<T> collection)
				where T : System.IComparable
		{
			var sorted = collection.OrderBy(x => x).ToList();
			for (var i = 0; i < sorted.Count(); i++)
			{
				// Searches only the unplaced tail and adds i back to get the absolute index, so
				// duplicates already placed are skipped.
				collection.Move(collection.Skip(i).ToList().IndexOf(sorted[i]) + i, i);
			}
		}

	}
}
