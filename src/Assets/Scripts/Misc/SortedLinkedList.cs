/*
 * Nodes come from a free stack that grows by growSize whenever it is empty. Clear returns every
 * node to that stack, so repeated fill-and-clear cycles reuse the same nodes. Callers walk the
 * list from RootItem through Next.
 */
using System.Collections.Generic;

namespace tactical.misc
{
	// Linked list kept sorted by ascending sort value (equal values keep insertion order); nodes are pooled.
	public class SortedLinkedList<T>
	{
		public class ListItem
		{
			public T Data;

			public ListItem Next;

			public int SortValue;
		}

		private readonly Stack<ListItem> freeItems = new Stack<ListItem>();

		private readonly int growSize;

		public ListItem RootItem { get; private set; }

		public int Count { get; private set; }

		public SortedLinkedList(int initialSize, int growSize)
		{
			// The clamp makes Grow add at least one node when the pool is empty.
			this.growSize = growSize < 1 ? 1 : growSize;
			Grow(initialSize);
		}

		private void Grow(int size)
		{
			for (int i = 0; i < size; i++)
			{
				freeItems.Push(new ListItem());
			}
		}

		public void Add(T data, int sortValue)
		{
			if (freeItems.Count == 0)
			{
				Grow(growSize);
			}
			ListItem item = freeItems.Pop();
			item.Data = data;
			item.SortValue = sortValue;
			if (RootItem == null || sortValue < RootItem.SortValue)
			{
				item.Next = RootItem;
				RootItem = item;
			}
			else
			{
				ListItem current = RootItem;
				// The <= test walks past equal values, so adding 5 to 3, 5, 7 places the new item
				// between the old 5 and the 7.
				while (current.Next != null && current.Next.SortValue <= sortValue)
				{
					current = current.Next;
				}
				item.Next = current.Next;
				current.Next = item;
			}
			Count++;
		}

		public void Clear()
		{
			while (RootItem != null)
			{
				ListItem item = RootItem;
				RootItem = item.Next;
				item.Next = null;
				// Data is reset so pooled nodes keep no references.
				item.Data = default(T);
				freeItems.Push(item);
			}
			Count = 0;
		}
	}
}
