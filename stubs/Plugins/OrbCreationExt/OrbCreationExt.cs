// Stands in for OrbCreation's extension methods: the game imports the namespace in 3 files but calls none of them, so only the namespace is declared.
namespace OrbCreationExt
{
}
