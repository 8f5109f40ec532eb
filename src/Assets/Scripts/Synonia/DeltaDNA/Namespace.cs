// UIUndo.cs imports this namespace and uses nothing from it; declared empty so the import resolves.
namespace Assets.Scripts.Synonia.DeltaDNA
{
}
