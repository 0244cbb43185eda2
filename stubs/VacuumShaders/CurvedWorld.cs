// Stand-in for VacuumShaders Curved World: src only names the namespace (using VacuumShaders.CurvedWorld),
// which needs a type in it to exist.
namespace VacuumShaders.CurvedWorld
{
	internal static class CurvedWorldNamespace { }
}
