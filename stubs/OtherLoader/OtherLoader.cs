// Stand-in for the OtherLoader mod: AircraftSeat names its namespace with `using` and uses
// nothing from it, so it holds one empty internal marker.
namespace OtherLoader { internal static class NamespaceMarker { } }
