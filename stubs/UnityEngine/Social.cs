// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the active
// platform and its local user. Until a platform is activated the phone has none signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        sealed class NoUser : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        sealed class NoPlatform : ISocialPlatform
        {
            public ILocalUser localUser { get; } = new NoUser();
            public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
        }

        /// <summary>
        /// Until Active is set, authentication and score reports always call back with false and no
        /// user is signed in, whereas Unity supplies a working default platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; } = new NoPlatform();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

        internal static void Reset() => Active = new NoPlatform();
    }
}
