/*
 * Wraps Queue<T>: PushBack enqueues, PopFront dequeues the oldest item and throws when empty.
 */
using System.Collections.Generic;

/// <summary>
/// First in, first out.
/// </summary>
public class BetterFifo<T>
{
	readonly Queue<T> _items;

	public BetterFifo(int capacity)
	{
		_items = new Queue<T>(capacity);
	}

	public int Count { get { return _items.Count; } }

	public void PushBack(T item)
	{
		_items.Enqueue(item);
	}

	public T PopFront()
	{
		return _items.Dequeue();
	}
}
