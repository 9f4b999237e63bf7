// Stand-in for 2D Toolkit's runtime namespaces tk2dRuntime and tk2dRuntime.TileMap (see README):
// src/ only imports them, using none of their members, so each just needs to exist.
namespace tk2dRuntime
{
	/// <summary>Marks the namespace; src/ imports it without using a member.</summary>
	public static class NamespaceMarker { }
}

namespace tk2dRuntime.TileMap
{
	/// <summary>Marks the namespace; src/ imports it without using a member.</summary>
	public static class NamespaceMarker { }
}
