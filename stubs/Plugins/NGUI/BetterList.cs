// Stand-in for NGUI's BetterList<T>: a growable array whose buffer is used directly.
using System;

public class BetterList<T>
{
	public T[] buffer = new T[8];
	public int size;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length)
		{
			Array.Resize(ref buffer, buffer.Length * 2);
		}
		buffer[size++] = item;
	}

	public void Clear()
	{
		size = 0;
	}

	public T[] ToArray()
	{
		T[] a = new T[size];
		Array.Copy(buffer, a, size);
		return a;
	}
}
