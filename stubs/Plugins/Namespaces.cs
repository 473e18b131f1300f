// Stand-in for the namespaces of plug-ins that the scripts name with `using` but take no member from:
// GameUpCore (the GameUp SDK's core, named by GameManager.cs) and SimpleJSON (the JSON parser, named by
// FTUEManager.cs). Empty namespaces are enough for those lines.
namespace GameUpCore {}

namespace SimpleJSON {}
