/*
 * Object pools filled up front by a factory. Pool hands out nodes and takes them back one by one;
 * SimplePool hands out items in turn and takes them all back at once.
 */
using System;
using System.Collections.Generic;

namespace Game.Framework
{
	public class Pool<T>
	{
		public class Node
		{
			public T Item { get; private set; }

			public Node(T item)
			{
				Item = item;
			}
		}

		private Stack<Node> m_free;
		private List<Node> m_active;

		public Pool(int count, Func<Pool<T>, T> factory)
		{
			m_free = new Stack<Node>(count);
			m_active = new List<Node>(count);
			for (int i = 0; i < count; ++i)
			{
				m_free.Push(new Node(factory(this)));
			}
		}

		public int AvailableCount
		{
			get { return m_free.Count; }
		}

		/// <summary>
		/// A copy of the nodes in use, so that Return may be called while looping over it.
		/// </summary>
		public Node[] ActiveNodes
		{
			get { return m_active.ToArray(); }
		}

		/// <summary>
		/// Null when every node is in use.
		/// </summary>
		public Node Get()
		{
			if (m_free.Count == 0)
			{
				return null;
			}
			Node node = m_free.Pop();
			m_active.Add(node);
			return node;
		}

		public void Return(Node node)
		{
			m_active.Remove(node);
			m_free.Push(node);
		}
	}

	public class SimplePool<T> where T : class
	{
		private T[] m_items;
		private int m_used;

		public SimplePool(int count, Func<SimplePool<T>, T> factory)
		{
			m_items = new T[count];
			for (int i = 0; i < count; ++i)
			{
				m_items[i] = factory(this);
			}
		}

		/// <summary>
		/// Null when every item is in use.
		/// </summary>
		public T Acquire()
		{
			if (m_used >= m_items.Length)
			{
				return null;
			}
			return m_items[m_used++];
		}

		public void ReleaseAll()
		{
			m_used = 0;
		}

		public void Dispose()
		{
			m_items = null;
		}
	}
}
