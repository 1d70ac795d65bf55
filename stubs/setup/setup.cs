// Stand-in for the namespace "setup" that GUIManager.cs imports and uses nothing from.
namespace setup
{
	internal class Unused { }
}
