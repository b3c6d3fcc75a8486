// Stands in for JsonFx: the game imports JsonFx.Json in 12 files but calls nothing of it, so only the namespace is declared.
namespace JsonFx.Json
{
}
