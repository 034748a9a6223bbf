// A set of 128 flags kept in four 32-bit words (value_array[0] holds flags 0 to 31, and so on).
public class uint128
{
	public uint[] value_array = new uint[4];
	
	public bool get_index(int index)
	{
		if (!MathHelper.within(index, 0, 128))
		{
			return false;
		}
		return (value_array[index / 32] & (1u << (index % 32))) != 0;
	}
	
	public void set_index(int index, bool value)
	{
		if (!MathHelper.within(index, 0, 128))
		{
			return;
		}
		if (value)
		{
			value_array[index / 32] |= (1u << (index % 32));
		}
		else
		{
			value_array[index / 32] &= ~(1u << (index % 32));
		}
	}
}
