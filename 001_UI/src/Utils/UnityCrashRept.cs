/*
 * Starts Unity crash reporting with a fixed project id, the bundle's platform version and the
 * given user id.
 */
using UnityEngine;
using UnityEngine.CrashLog;

namespace Utils
{
	public class UnityCrashRept
	{
		const string s_ProjectId = "YOUR_CRASH_REPORTING_PROJECT_ID"; 
		
		public UnityCrashRept ()
		{
		}
		
		public static void Init(string userId){
			CrashReporting.Init (s_ProjectId,Config.CurrentBundleVersion.platformVersion,userId);
		}
	}
}
