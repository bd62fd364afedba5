/*
 * Holds the game's tuning numbers and link strings as private static fields, exposed through
 * static properties so the rest of the program reads them by name. DaySpeed is the one property
 * with a setter. DayNightCycleController reads it every frame to scale cycle progress and cloud
 * rotation, so a new value takes effect on the next frame. MaxSpinAmount and FBGamesPage compute
 * their result; every other property returns its field directly.
 */
using UnityEngine;

namespace Utils
{
	public static class Constants
	{
        /// <summary>
        /// Fixed image addresses, handed out unchanged by the matching FB...Image properties below.
        /// </summary>
        private const string s_FBAttackAndDestroyImage = "https://assets.example/brag/atck_destroy.png";
        private const string s_FBAttackAndDamageImage = "https://assets.example/brag/atck_damage.png";
        private const string s_FBAttackWithShieldImage = "https://assets.example/brag/atck_shield.png";
        private const string s_FBStealBragImage = "https://assets.example/brag/steal.png";

        /// <summary>
        /// TownEras returns this array itself, not a copy, so writes through the property change it
        /// for every later reader.
        /// </summary>
        private static string[] s_TownEras = { "Era_StoneAge", "Era_IceAge", "Era_Egypt", "Era_Greece", "Era_China", "Era_Aztec" };
        /// <summary>
        /// Five entries, each 1; as with TownEras, the property hands out this same array.
        /// </summary>
        private static float[] s_AttackBonusMultiplier = { 1f, 1f, 1f, 1f, 1f };
		private static int s_AttackFailAmount = 100000;
		private static int s_AttackSuccess = 300000;

        private static long s_EnergyTimeFrame = 3600000;
		private static int s_EnergyAmountPerTimeFrame = 5;
		private static int s_MaxSpinAmount = 50;

        /// <summary>
        /// FBGamesPage chooses between these two addresses depending on the platform.
        /// </summary>
        private static string s_FBGamesPage = "https://www.facebook.com/ExampleGamesPage/";
        private static string s_FBMobileGamesPage = "https://m.facebook.com/ExampleGamesPage/";
        
        private static string s_AppStoreGamesPage = "http://m.onelink.me/YOUR_LINK_ID";

        private static int s_PerkAwardAmount = 50;

        private static int s_InviteAwardAmount = 20;
        private static int s_InviteAllAwardAmount = 10;

        private static int s_RateAwardAmount = 200000;
        private static int s_VideoRewardAmount = 1;
        private static int s_VideoRewardCooldownMiliSeconds = 50400000; //14 hour
        private static int s_VideoRewardAmountPerDay = 3;

		/// <summary>
		/// The only field with a setter behind it. At 0 the sky cycle and cloud rotation stop, and
		/// at 2 they run twice as fast.
		/// </summary>
		private static float daySpeed = 1f;
		private static int s_GameRefreshMilSeconds = 1800000; //30 mins

		private static int s_DRKeysToBuyAmount = 3;
		private static int s_DRDaysToSpecialPrice = 5;

			public static string[] TownEras
			{
				get{ return s_TownEras; }
			}
		public static float[] AttackBonusMultiplier
		{
			get{ return s_AttackBonusMultiplier; }
		}

		public static int AttackFailAmount
		{
			get { return s_AttackFailAmount; }
		}
		public static int AttackSuccess
		{
			get { return s_AttackSuccess; }
		}
		public static long EnergyTimeFrame
		{
			get { return s_EnergyTimeFrame; }
		}
		public static int EnergyAmountPerTimeFrame
		{
			get { return s_EnergyAmountPerTimeFrame; }
		}
		public static int MaxSpinAmount
		{
			// Returns 30 while an OnboardingManager singleton instance exists and its currentStep
			// is below 6, otherwise s_MaxSpinAmount (50). For example, step 5 gives 30, while step
			// 6 or no instance gives 50.
			get { return Core.Singleton<OnboardingManager>.instance && Core.Singleton<OnboardingManager>.instance.currentStep < 6 ? 30 : s_MaxSpinAmount; }
		}

        public static string FBGamesPage
        {
            get {
                // Application.isMobilePlatform picks the mobile page address on mobile runtimes
                // and the desktop one everywhere else.
                if (Application.isMobilePlatform)
                {
                    return s_FBMobileGamesPage;
                }
                return s_FBGamesPage;
            }
        }

        public static string FBAttackAndDestroyImage
        {
            get { return s_FBAttackAndDestroyImage; }
        }
        public static string FBAttackAndDamageImage
        {
            get { return s_FBAttackAndDamageImage; }
        }
        public static string FBAttackWithShieldImage
        {
            get { return s_FBAttackWithShieldImage; }
        }
        public static string FBStealBragImage
        {
            get { return s_FBStealBragImage; }
        }

        public static string AppStoreGamesPage
        {
            get {
                return s_AppStoreGamesPage;
            }
        }

        public static int PerkAwardAmount
        {
            get { return s_PerkAwardAmount; }
        }

        public static int InviteAwardAmount
        {
            get { return s_InviteAwardAmount; }
        }

        public static int InviteAllAwardAmount
        {
            get { return s_InviteAllAwardAmount; }
        }

        public static int RateAwardAmount
        {
            get { return s_RateAwardAmount; }
        }

        public static int VideoRewardAmount
        {
            get { return s_VideoRewardAmount; }
        }

        public static int VideoRewardCooldownMiliSeconds
        {
            get { return s_VideoRewardCooldownMiliSeconds; }
        }

        public static int VideoRewardAmountPerDay
        {
            get { return s_VideoRewardAmountPerDay; }
        }

		/// <summary>
		/// Shared by every reader, so setting it from anywhere changes the pace of every day-night
		/// controller at once.
		/// </summary>
		public static float DaySpeed
		{
			get { return daySpeed; }
			set { daySpeed = value; }
		}

		public static int GameRefreshMilSeconds
		{
			get { return s_GameRefreshMilSeconds; }
		}

		/// <summary>
		/// Exposes the s_DR fields under their longer DailyReward names.
		/// </summary>
		public static int DailyRewardKeysToBuyAmount
		{
			get { return s_DRKeysToBuyAmount; }
		}

		public static int DailyRewardDaysToSpecialPrice
		{
			get { return s_DRDaysToSpecialPrice; }
		}
	}
}
