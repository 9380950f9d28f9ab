// Stand-in for brainCloud's bundled JSON library namespace (BrainCloud.JsonFx.Json). The game's scripts
// import it but use nothing from it; a namespace is only seen from another assembly through a type in
// it, hence the internal marker.
namespace BrainCloud.JsonFx.Json
{
    internal static class NamespaceMarker
    {
    }
}
