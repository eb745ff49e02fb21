using System.Windows.Forms;

namespace TORLANOR.ThermaPalm
{
    partial class DisplayPage : System.Windows.Forms.Form
    {
    }
}
