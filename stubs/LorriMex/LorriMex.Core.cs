// Empty stand-in for the LorriMex.Core library: the game's files import the namespace and use nothing from it.
// C# knows a namespace only through a type in it, hence the one empty marker class.
namespace LorriMex.Core
{
    internal static class Marker { }
}
