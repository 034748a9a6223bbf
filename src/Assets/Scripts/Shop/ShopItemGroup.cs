/*
 * Groups ShopItemUnlocked buttons by an integer id, kept in one static list, so that only one item
 * per group shows as equipped. add_to_group finds the group with a matching id or creates and
 * registers a new one, then adds the item. Switching one item on deactivates the others, and a
 * group's default item can be reactivated when another item is switched off.
 * empty_static_variables drops every group at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemGroup {
	private static List<ShopItemGroup> s_groups = new List<ShopItemGroup>();
	private int m_group_id = -1;
	private ShopItemUnlocked m_default_item = null;
	private List<ShopItemUnlocked> m_shop_items = new List<ShopItemUnlocked>();

	private ShopItemGroup(int id)
	{
		m_group_id = id;
		// Each group registers itself, so add_to_group and get_group can find it by id.
		s_groups.Add(this);
	}

	~ShopItemGroup()
	{
		// The finalizer takes the group out of the shared list.
		s_groups.Remove(this);
	}

	/// <summary>
	/// Find-or-create lookup: repeated calls with the same id add to one group.
	/// </summary>
	public static ShopItemGroup add_to_group(ShopItemUnlocked shop_item, int group_id)
	{
		ShopItemGroup ret = null;
		foreach(var group in s_groups)
		{
			if(group.m_group_id == group_id)
			{
				ret = group;
				break;
			}
		}
		if(ret == null)
		{
			ret = new ShopItemGroup(group_id);
		}

		ret.add_shop_item(shop_item);
		return ret;
	}

	public static ShopItemGroup get_group(int group_id)
	{
		foreach(var group in s_groups)
		{
			if(group.m_group_id == group_id)
			{
				return group;
			}
		}
		return null;
	}

	public void add_shop_item(ShopItemUnlocked shop_item)
	{
		m_shop_items.Add(shop_item);
	}

	public void remove_shop_item(ShopItemUnlocked shop_item)
	{
		// Items that are not in the group are ignored.
		if(m_shop_items.Contains(shop_item))
			m_shop_items.Remove(shop_item);
	}

	public void deactivate_all()
	{
		foreach(ShopItemUnlocked shop_item in m_shop_items)
		{
			shop_item.set_icons_active(false);
		}
	}

	/// <summary>
	/// Deactivates every member except the given item; the given item's state is not touched.
	/// </summary>
	public void deactivate_all_but(ShopItemUnlocked shop_item)
	{
		foreach(ShopItemUnlocked other_shop_item in m_shop_items)
		{
			if(other_shop_item != shop_item)
				other_shop_item.set_icons_active(false);
		}
	}

	public void set_default(ShopItemUnlocked default_item)
	{
		m_default_item = default_item;
	}

	/// <summary>
	/// Does nothing when no default is set.
	/// </summary>
	public void activate_default()
	{
		if(m_default_item)
			m_default_item.set_icons_active(true);
	}

	public static void empty_static_variables()
	{
		s_groups.Clear();
	}
}
