/*
 * Measures the seconds since the last start() call with a Stopwatch; isPast is strictly greater,
 * and before any start() past() reads 0.
 */
using System.Diagnostics;

internal class PastTime
{
	private Stopwatch stopwatch;

	public PastTime(){
		this.stopwatch = new Stopwatch();							
	}
	public void start(){												
		this.stopwatch.Reset ();
		this.stopwatch.Start ();
	}
	public bool isPast( float in_sec ){			
		if( this.past() > in_sec )
			return true;
		return false;
	}
	public float past(){
		return (float)( this.stopwatch.Elapsed.TotalSeconds );
	}
}
