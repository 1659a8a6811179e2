/*
 * Tests framework pieces directly, without booting the game: bitmap font layout into a
 * SpriteBatch, list cursor wrapping and clamping, and ThreadWorker queuing with WaitAll.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Xunit;
using BmFont;
using Game.Framework;

namespace Game.Tests
{
	public class FrameworkTests
	{
		[Fact]
		public void FontLaysOutGlyphsAlignedAndSkipsMissingOnes()
		{
			GameHost.Device();
			var file = new FontFile();
			file.Common = new FontCommon { LineHeight = 20 };
			file.Chars = new List<FontChar> {
				new FontChar { ID = 'A', X = 0, Y = 0, Width = 10, Height = 16, XOffset = 1, YOffset = 2, XAdvance = 12 },
				new FontChar { ID = 'B', X = 10, Y = 0, Width = 8, Height = 16, XOffset = 0, YOffset = 3, XAdvance = 9 },
			};
			// The texture is 64x64, so glyph UVs are pixel values divided by 64.
			var font = new SpriteFont(file, new Texture2D(64, 64, false, PixelFormat.Rgba));
			var graphics = new GraphicsContext(960, 544, PixelFormat.Rgba, PixelFormat.Depth16, MultiSampleMode.None);
			var batch = new SpriteBatch(graphics, 16);
			// The batch's queued sprites are private, so they are read through reflection to check
			// where each glyph landed.
			var sprites = (List<Sprite>)typeof(SpriteBatch).GetField("m_sprites", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(batch);

			// a line is 12 + 9 = 21 wide; '?' is not in the font
			font.DrawText(SpriteFont.Align.LEFT, batch, "A?B\nB", 100, 50, 5);
			// Centered text starts half its width left of x: 100 - 10.5 = 89.5, so A lands at 89.5
			// + 1 = 90.5 and B at 89.5 + 12 = 101.5.
			font.DrawText(SpriteFont.Align.CENTER, batch, "AB", 100, 0, 5);
			// Right-aligned text ends at x, so it starts at 100 - 21 = 79 and gives 80 and 91,
			// because '?' adds no width.
			font.DrawText(SpriteFont.Align.RIGHT, batch, "A?B", 100, 0, 5);
			// LEFT: A at (100+1, 50+2), B at (100+12, 50+3); after the newline, y moves down by
			// LineHeight 20, so the second B lands at (100, 73).
			Assert.Equal(new[] {
				new Vector2(101, 52), new Vector2(112, 53), new Vector2(100, 73),
				new Vector2(90.5f, 2), new Vector2(101.5f, 3),
				new Vector2(80, 2), new Vector2(91, 3),
			}, sprites.ConvertAll(s => s.Position));
			// sprites[1] is the first line's B: its size, UV offset and UV size come from its 8x16
			// cell at x 10.
			Assert.Equal(new Vector2(8, 16), sprites[1].Size);
			Assert.Equal(new Vector2(10 / 64.0f, 0), sprites[1].UVOffset);
			Assert.Equal(new Vector2(8 / 64.0f, 16 / 64.0f), sprites[1].UVSize);
			batch.Dispose();
		}

		[Fact]
		public void ListSelectWrapsOrClamps()
		{
			var list = new ListPosition { Count = 3 };
			// With wrap, 4 becomes 4 mod 3 = 1 and -1 becomes 2; without wrap, -1 clamps to 0 and
			// 7 clamps to 2.
			list.Select(4, true);
			Assert.Equal(1, list.Index);
			list.Select(-1, true);
			Assert.Equal(2, list.Index);
			list.Select(-1);
			Assert.Equal(0, list.Index);
			list.Select(7);
			Assert.Equal(2, list.Index);
		}

		[Fact]
		public void ListNextAndBackStopAtTheEndsUnlessWrapping()
		{
			var list = new ListPosition { Count = 3 };
			list.Select(2);
			// Next and Back return whether the index moved: at the last item Next(1) fails,
			// Back(5) from 2 clamps to 0 and still counts as a move, and a further Back(1) at 0
			// fails.
			Assert.False(list.Next(1));
			Assert.True(list.Next(1, true));
			Assert.Equal(0, list.Index);
			Assert.True(list.Back(1, true));
			Assert.Equal(2, list.Index);
			Assert.True(list.Back(5));
			Assert.Equal(0, list.Index);
			Assert.False(list.Back(1));
		}

		[Fact]
		public void WaitAllWaitsForEveryStartedAction()
		{
			var workers = new[] { new ThreadWorker(ThreadPriority.Normal), new ThreadWorker(ThreadPriority.Normal) };
			int done = 0;
			int lastThread = 0;
			// Interlocked is used because the increments come from the worker threads.
			Action slow = () => { Thread.Sleep(100); Interlocked.Increment(ref done); };
			workers[0].Start(slow, false);
			workers[1].Start(slow, false);
			workers[1].Start(slow, false);		// waits for the worker's first action, then queues
			// With true, the action has already run on the calling thread when Start returns, as
			// the next assertion requires.
			workers[0].Start(() => { lastThread = Thread.CurrentThread.ManagedThreadId; }, true);
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, lastThread);
			ThreadWorker.WaitAll(workers);
			// All three slow actions have finished, including the one queued on the second worker;
			// the inline action is not counted.
			Assert.Equal(3, done);
			foreach (var w in workers)
			{
				w.Dispose();
			}
		}
	}
}
