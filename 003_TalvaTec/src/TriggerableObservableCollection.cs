/*
 * ObservableCollection that allows silent batch edits: AddOne and RemoveOne change the inner Items
 * list without events, and Publish then raises the Count, indexer and Reset notifications so bound
 * views reload once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TalvaTec
{
	public class TriggerableObservableCollection<T> : ObservableCollection<T>
	{

		public TriggerableObservableCollection()
			: base()
		{
		}

		public TriggerableObservableCollection(IEnumerable<T> collection)
			: base(collection)
		{
		}

		public TriggerableObservableCollection(List<T> list)
			: base(list)
		{
		}

		public void AddOne(T item)
		{
			this.Items.Add(item);
		}

		public void RemoveOne()
		{
			// Drops the oldest item at index 0; on an empty collection the inner list throws.
			this.Items.RemoveAt(0);
		}

		public void Publish()
		{
			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}

}
