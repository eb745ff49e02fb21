/*
 * Defines three help navigation choices, Find, TableOfContents and Topic, without behaviour.
 */
using System.Windows.Forms;

namespace TORLANOR
{
    public enum HelpNavigator
    {
        Find,
        TableOfContents,
        Topic
    }
}
