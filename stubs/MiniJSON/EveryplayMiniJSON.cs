// Stand-in for the Everyplay SDK's MiniJSON namespace (EveryplayMiniJSON): the game only names it in a using directive.
namespace EveryplayMiniJSON
{
}
