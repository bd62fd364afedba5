using UnityEngine;
namespace Config
{
	public static class CurrentBundleVersion 
	{
		static readonly string s_Version = "0.0.392";
		public static string version 
		{
			get
			{
				return s_Version;
			}
		}
		public static string platformVersion 
		{
			get 
			{
				var r = string.Empty;
				#if (UNITY_ANDROID || UNITY_IOS)
				r = "_m";
				#else
				r = "_a";
				#endif
				return s_Version + r;
			}
		}
	}
}
