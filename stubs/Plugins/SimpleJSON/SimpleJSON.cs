// Stands in for SimpleJSON: the game imports the namespace (CastItemBattle.cs) but calls nothing of it, so only the namespace is declared.
namespace SimpleJSON
{
}
