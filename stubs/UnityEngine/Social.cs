// Leaderboard stand-in (a sign-in service, not rebuilt): logs each score with its board, keeps it in
// Social.reportedScores for the host to read, and answers the callback with success.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
	public static class Social
	{
		public static readonly List<Score> reportedScores = new List<Score> ();

		public static void ReportScore (long score, string board, Action<bool> callback)
		{
			Debug.Log ("Leaderboard " + board + ": " + score);
			reportedScores.Add (new Score { leaderboardID = board, value = score });
			callback (true);
		}
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class Score
	{
		public string leaderboardID;
		public long value;
	}
}
