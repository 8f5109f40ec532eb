// GridAnimations.cs imports this namespace and uses nothing from it; declared empty so the import resolves.
namespace PririRix.TwoForTwo.Common.Scripts.Abstractions.Skins
{
}
