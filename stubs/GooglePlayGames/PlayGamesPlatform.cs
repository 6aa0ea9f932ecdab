// Stand-in for Google Play Games, a sign-in service that is not rebuilt. Only the namespace is
// used: TitleManager and RankingUtility import it and call nothing in it.
namespace GooglePlayGames
{
    static class PlayGamesPlatform
    {
    }
}
