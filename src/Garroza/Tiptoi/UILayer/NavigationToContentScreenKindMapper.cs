/*
 * Translates between navigation bar button kinds and content screen kinds in both directions,
 * using one static switch per direction so a button and its screen can be looked up from either
 * side.
 */
namespace Garroza.Tiptoi.UILayer {
/**
 * Utility class that maps NavigationBarButtons to their corresponding content screens and vice versa.
 */
public static class NavigationToContentScreenKindMapper {

	//-----------------------------------------------------------------------------
	// Methods
	//-----------------------------------------------------------------------------
	public static ContentScreenKind NavigationToContentScreen (NavigationBarButtonKind kind) {
		switch (kind) {
			case NavigationBarButtonKind.Download:
				return ContentScreenKind.Download;
			case NavigationBarButtonKind.Catalog:
				return ContentScreenKind.Catalog;
			// The audio book button and the Audio screen differ in name but map to each other both
			// ways.
			case NavigationBarButtonKind.AudioBook:
				return ContentScreenKind.Audio;
			case NavigationBarButtonKind.Pen:
				return ContentScreenKind.Pen;
			case NavigationBarButtonKind.Help:
				return ContentScreenKind.Help;
			// Any kind without its own case, including None, maps to ContentScreenKind.None, so an
			// unmapped button selects no screen.
			default:
				return ContentScreenKind.None;
		}
	}

	public static NavigationBarButtonKind ContentScreenToNavigation (ContentScreenKind kind) {
		switch (kind) {
			case ContentScreenKind.Download:
				return NavigationBarButtonKind.Download;
			case ContentScreenKind.Catalog:
				return NavigationBarButtonKind.Catalog;
			case ContentScreenKind.Audio:
				return NavigationBarButtonKind.AudioBook;
			case ContentScreenKind.Pen:
				return NavigationBarButtonKind.Pen;
			case ContentScreenKind.Help:
				return NavigationBarButtonKind.Help;
			// Screens without a button, including None, map to NavigationBarButtonKind.None.
			default:
				return NavigationBarButtonKind.None;
		}
	}
}
}
