// Small numeric helpers.
public class MathHelper
{
	// true when min <= value < max (an index against 0 and a length)
	public static bool within(int value, int min, int max)
	{
		return value >= min && value < max;
	}
	
	public static int hours_to_seconds(float hours)
	{
		return (int)(hours * 60.0f * 60.0f);
	}
}
