// A stand-in for the game engine's API: the social platform interface (local user sign-in and
// score reporting) that a sign-in and leaderboard plugin can take over through Social.Active.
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

    // The platform in use until another is made active: a local player who signs in at once; scores go nowhere.
    internal class LocalPlatform : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser => user;

        public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(user.authenticated);
    }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get => active ??= new LocalPlatform();
            set => active = value;
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

        // Back to the local platform (for a fresh run).
        internal static void ResetState() => active = null;
    }
}
