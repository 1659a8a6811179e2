/*
 * Cursor index over a list of Count items. Next and Back return whether the index moved; with
 * wrap they go round from one end to the other.
 */
using System;

namespace Game.Framework
{
	public class ListPosition
	{
		public int Count { get; set; }
		public int Height { get; set; }		// rows shown at once
		public int Index { get; private set; }

		/// <summary>
		/// Out of range, wrap takes the index round the list; otherwise it is clamped.
		/// </summary>
		public void Select(int index, bool wrap = false)
		{
			if (wrap)
			{
				Index = ((index % Count) + Count) % Count;
			}
			else
			{
				Index = Math.Max(0, Math.Min(index, Count - 1));
			}
		}

		/// <summary>
		/// Steps past the end stop on the last item; from the last item wrap goes to the first.
		/// </summary>
		public bool Next(int steps, bool wrap = false)
		{
			int prev = Index;
			if (wrap && Index == Count - 1)
			{
				Index = 0;
			}
			else
			{
				Index = Math.Min(Index + steps, Count - 1);
			}
			return Index != prev;
		}

		/// <summary>
		/// Steps past the start stop on the first item; from the first item wrap goes to the last.
		/// </summary>
		public bool Back(int steps, bool wrap = false)
		{
			int prev = Index;
			if (wrap && Index == 0)
			{
				Index = Count - 1;
			}
			else
			{
				Index = Math.Max(Index - steps, 0);
			}
			return Index != prev;
		}
	}
}
