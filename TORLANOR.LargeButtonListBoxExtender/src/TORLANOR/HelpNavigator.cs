/*
 * Selects which help view to open: search, contents or topic.
 */
namespace TORLANOR {
	internal enum HelpNavigator
	{
		Find = 0,
		TableOfContents = 1,
		Topic = 2,
	}
}
