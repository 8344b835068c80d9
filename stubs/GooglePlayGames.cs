// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): a sign-in service,
// not rebuilt. Activate makes it the active Social platform; Authenticate signs the phone's account
// in; ReportScore and ShowLeaderboardUI print what leaves the phone or what the player sees.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        sealed class PhoneUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Console.WriteLine("Play Games: signed in");
                callback(true);
            }
        }

        public static PlayGamesPlatform Instance { get; private set; }
        public ILocalUser localUser { get; } = new PhoneUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = Instance ??= new PlayGamesPlatform());

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("Play Games: score " + score + " reported to " + board);
            callback(true);
        }

        public void ShowLeaderboardUI(string leaderboardId) => Console.WriteLine("Play Games: leaderboard " + leaderboardId + " shown");
    }
}
