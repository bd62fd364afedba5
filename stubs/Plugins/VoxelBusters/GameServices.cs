// Stand-in for the VoxelBusters game services: a stand-in local player signs in at once; reported
// scores and achievement progress are kept; the service views open and close at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eLeaderboardTimeScope
	{
		ALL_TIME
	}

	public delegate void LoadAchievementsCompletion(Achievement[] _achievements, string _error);
	public delegate void ReportProgressCompletion(bool _success, string _error);
	public delegate void ReportScoreCompletion(bool _success, string _error);
	public delegate void GameServiceViewClosed(string _error);

	public abstract class User
	{
		public string Identifier { get; protected set; }
		public string Name { get; protected set; }
	}

	public abstract class LocalUser : User
	{
		public bool IsAuthenticated { get; set; }

		public abstract void Authenticate(Action<bool, string> _onCompletion);
		public abstract void SignOut(Action<bool, string> _onCompletion);

		public override string ToString()
		{
			return string.Format("[LocalUser: Identifier={0}, Name={1}, IsAuthenticated={2}]", Identifier, Name, IsAuthenticated);
		}
	}

	public abstract class Achievement
	{
		public string GlobalIdentifier { get; set; }
		public double PercentageCompleted { get; set; }
	}

	public class AchievementMetadata
	{
		public string GlobalID { get; internal set; }
	}

	public class LeaderboardMetadata
	{
		public string GlobalID { get; internal set; }
	}

	// No leaderboards or achievements are configured in the stand-in.
	public class GameServicesSettings
	{
		public AchievementMetadata[] AchievementMetadataCollection { get; } = new AchievementMetadata[0];
		public LeaderboardMetadata[] LeaderboardMetadataCollection { get; } = new LeaderboardMetadata[0];
	}

	public class GameServices : MonoBehaviour
	{
		sealed class StandInLocalUser : LocalUser
		{
			public StandInLocalUser()
			{
				Identifier = "standin-player";
				Name = "Player";
			}

			public override void Authenticate(Action<bool, string> _onCompletion)
			{
				IsAuthenticated = true;
				if (_onCompletion != null)
					_onCompletion(true, null);
			}

			public override void SignOut(Action<bool, string> _onCompletion)
			{
				IsAuthenticated = false;
				if (_onCompletion != null)
					_onCompletion(true, null);
			}
		}

		sealed class StandInAchievement : Achievement
		{
		}

		const string c_NotAuthenticated = "The local user is not authenticated.";

		readonly LocalUser m_LocalUser = new StandInLocalUser();

		public readonly Dictionary<string, long> reportedScores = new Dictionary<string, long>();
		public readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

		public LocalUser LocalUser { get { return m_LocalUser; } }

		/// <summary>
		/// Always true here; the real service reports whether the platform's game service can be
		/// used on the device.
		/// </summary>
		public virtual bool IsAvailable()
		{
			return true;
		}

		// Every achievement completes in one step.
		public int GetNoOfStepsForCompletingAchievement(string _achievementGID)
		{
			return 1;
		}

		/// <summary>
		/// Achievements come only from the progress reported through this object, whereas the real
		/// service loads them from the platform.
		/// </summary>
		public virtual void LoadAchievements(LoadAchievementsCompletion _onCompletion)
		{
			List<Achievement> achievements = new List<Achievement>();
			foreach (KeyValuePair<string, double> progress in reportedProgress)
				achievements.Add(new StandInAchievement { GlobalIdentifier = progress.Key, PercentageCompleted = progress.Value });

			_onCompletion(achievements.ToArray(), null);
		}

		public void ReportScoreWithGlobalID(string _leaderboardGID, long _score, ReportScoreCompletion _onCompletion)
		{
			bool success = m_LocalUser.IsAuthenticated;
			if (success)
				reportedScores[_leaderboardGID] = _score;

			if (_onCompletion != null)
				_onCompletion(success, success ? null : c_NotAuthenticated);
		}

		public void ReportProgressWithGlobalID(string _achievementGID, double _percentageCompleted, ReportProgressCompletion _onCompletion)
		{
			bool success = m_LocalUser.IsAuthenticated;
			if (success)
				reportedProgress[_achievementGID] = _percentageCompleted;

			if (_onCompletion != null)
				_onCompletion(success, success ? null : c_NotAuthenticated);
		}

		public virtual void ShowAchievementsUI(GameServiceViewClosed _onCompletion)
		{
			Debug.Log("GameServices: achievements view");
			if (_onCompletion != null)
				_onCompletion(null);
		}

		public void ShowLeaderboardUIWithGlobalID(string _leaderboardGID, eLeaderboardTimeScope _timeScope, GameServiceViewClosed _onCompletion)
		{
			Debug.Log("GameServices: leaderboard view " + _leaderboardGID + " " + _timeScope);
			if (_onCompletion != null)
				_onCompletion(null);
		}
	}
}
