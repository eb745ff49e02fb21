/*
 * Bit flags for an item's draw state, combined with bitwise or.
 */
using System;

namespace TORLANOR.LargeButtonListBoxExtender
{
	[Flags]
	public enum DrawItemState
	{
		Disabled = 4,
		Focus = 16,
		None = 0,
		Selected = 1,
	}
}
