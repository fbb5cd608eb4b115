/*
 * Subclass of UI_ItemTab that only adds a parameterless constructor chaining to base.
 */
using UnityEngine;
using App.Network;
using static Item;

public class UI_OtherItemTab : UI_ItemTab
{
	public UI_OtherItemTab() : base() {}
}
