/*
 * Signature for handlers that receive DrawItemEventArgs when painting list items.
 */
using TORLANOR.LargeButtonListBoxExtender;

namespace TORLANOR.LargeButtonListBoxExtender
{
	public delegate void DrawItemEventHandler(object sender, DrawItemEventArgs e);
}
