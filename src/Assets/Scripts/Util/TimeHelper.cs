using System;

// Moments of real time kept as two ints, so that PlayerPrefs can hold them: the high and low 32 bits
// of the moment's UTC DateTime ticks (100 ns since 0001-01-01). All zero means never.
public class TimeHelper
{
	public struct TimeStruct
	{
		public int top_half;
		public int bottom_half;
	}
	
	public static TimeStruct get_current_time_struct()
	{
		return ticks_to_time_struct(DateTime.UtcNow.Ticks);
	}
	
	// the coming midnight, local time
	public static TimeStruct get_midnight_tomorrow()
	{
		return ticks_to_time_struct(DateTime.Today.AddDays(1).ToUniversalTime().Ticks);
	}
	
	// whole seconds from that moment until now (negative if it is still to come; held within an int)
	public static int get_time_difference_in_seconds(TimeStruct past)
	{
		long seconds = (DateTime.UtcNow.Ticks - time_struct_to_ticks(past)) / TimeSpan.TicksPerSecond;
		return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, seconds));
	}
	
	private static TimeStruct ticks_to_time_struct(long ticks)
	{
		TimeStruct time_struct = new TimeStruct();
		time_struct.top_half = (int)(ticks >> 32);
		time_struct.bottom_half = (int)(ticks & 0xFFFFFFFFL);
		return time_struct;
	}
	
	private static long time_struct_to_ticks(TimeStruct time_struct)
	{
		return ((long)time_struct.top_half << 32) | (uint)time_struct.bottom_half;
	}
}
