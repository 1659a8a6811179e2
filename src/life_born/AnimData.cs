/*
 * One animation frame (atlas entry name and how many frames it shows) and the animation kinds
 * an object spec lists frames for.
 */
using System;

namespace life_born
{
	public enum AnimType
	{
		BASE,
	}

	[Serializable]
	public class AnimData
	{
		public string name;
		public int frame;
	}
}
