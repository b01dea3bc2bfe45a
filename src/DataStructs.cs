using UnityEngine;

/// <summary>
/// Transition edge. Used when show or hide UniWebView.
/// </summary>
public enum UniWebViewTransitionEdge
{
	/// <summary>
	/// The none edge. The UniWebView will no show or hide with animation.
	/// </summary>
	None,

	/// <summary>
	/// The top edge.
	/// </summary>
	Top,

	/// <summary>
	/// The left edge.
	/// </summary>
	Left,

	/// <summary>
	/// The bottom edge.
	/// </summary>
	Bottom,

	/// <summary>
	/// The right edge.
	/// </summary>
	Right
}

/// <summary>
/// UniWebView orientation
/// </summary>
public enum UniWebViewOrientation
{
	/// <summary>
	/// Portrait orientation
	/// </summary>
	Portrait,
	/// <summary>
	/// Landscape orientation, normal or upside down based on the home button position.
	/// </summary>
	LandScape
}
