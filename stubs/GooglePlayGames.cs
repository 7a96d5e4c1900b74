// A stand-in for the sign-in and leaderboard plugin: the local player signs in at once, reported
// scores are kept per board, and showing a leaderboard prints its scores to the engine's log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly LocalPlayer user = new LocalPlayer();
        private readonly Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();

        public static bool DebugLogEnabled { get; set; }

        internal static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        // Forgets the signed-in player and every board (for a fresh run).
        internal static void ResetState()
        {
            instance = null;
            DebugLogEnabled = false;
        }

        public ILocalUser localUser => user;

        // Scores of a board, highest first.
        internal IReadOnlyList<long> Scores(string board)
        {
            return boards.TryGetValue(board, out List<long> list) ? list.OrderByDescending(s => s).ToList() : new List<long>();
        }

        // Kept only for a signed-in player, as the service does.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                if (!boards.TryGetValue(board, out List<long> list))
                {
                    boards[board] = list = new List<long>();
                }
                list.Add(score);
            }
            callback?.Invoke(ok);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            IReadOnlyList<long> scores = Scores(leaderboardId);
            string list = scores.Count == 0 ? "no scores" : string.Join(", ", scores);
            Engine.Log.WriteLine("Leaderboard " + leaderboardId + " (" + user.userName + "): " + list);
        }
    }

    internal class LocalPlayer : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName => "Local Player";

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }
    }
}
