/*
 * Chooses default drawing or fixed-height owner drawing of list items.
 */
namespace TORLANOR.LargeButtonListBoxExtender {
	public enum DrawMode
	{
		Normal = 0,
		OwnerDrawFixed = 1,
	}
}
