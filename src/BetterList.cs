using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that keeps its storage when cleared. The indexer reaches the whole capacity, Count and
/// foreach only the items added.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	T[] _items;
	int _count;

	public BetterList(int capacity)
	{
		_items = new T[capacity];
	}

	public int Count { get { return _count; } }

	public T this[int index]
	{
		get { return _items[index]; }
		set { _items[index] = value; }
	}

	public void Add(T item)
	{
		if (_count == _items.Length)
		{
			System.Array.Resize(ref _items, System.Math.Max(4, _items.Length * 2));
		}
		_items[_count++] = item;
	}

	public void Clear()
	{
		_count = 0;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < _count; i++)
			yield return _items[i];
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
