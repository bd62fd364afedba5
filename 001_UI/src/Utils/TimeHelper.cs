/*
 * Keeps a client clock aligned with the server and turns epoch timestamps into countdowns, dates
 * and short display strings. SyncTime records a server timestamp together with the local epoch
 * milliseconds of that moment. SyncedTime then adds the local time elapsed since that sync, and
 * the countdown, today and tomorrow helpers read time through it. A long epoch value passed to
 * GetDateFromEpoch is read as seconds and a double as milliseconds, so the argument type picks the
 * unit.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Utils
{
	public static class TimeHelper 
	{
		static double m_ServerTime = 0f;
		static double m_SyncTime = 0f;
		static DateTime m_EpochTime = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			
		/// <summary>
		/// Call this whenever a server timestamp in epoch milliseconds arrives; until then both
		/// fields are zero and SyncedTime equals the local clock.
		/// </summary>
		public static void SyncTime(long serverTime)
		{
			m_ServerTime = serverTime;
			m_SyncTime = (DateTime.UtcNow-m_EpochTime).TotalMilliseconds;
		}
		
		public static double SyncedTime()
		{
			// Server time plus local time elapsed since the last sync: synced with 1000 when the
			// local clock read 500, a local reading of 800 gives 1300.
			return (DateTime.UtcNow-m_EpochTime).TotalMilliseconds-m_SyncTime+m_ServerTime;
		}
		
		/// <summary>
		/// miliSeconds is a target epoch time in ms; hasEnded becomes true once it lies behind the
		/// synced clock.
		/// </summary>
		public static string TimeToSeconds(double miliSeconds, out bool hasEnded)
		{
			double miliDiff = miliSeconds - SyncedTime();
			TimeSpan time = TimeSpan.FromMilliseconds(miliDiff);
			
			hasEnded = time.TotalMilliseconds < 0;
			return FormatTimeSpanWithColon(time);
		}
		
		public static double TimeToSeconds(double miliSeconds)
		{
			double miliDiff = miliSeconds - SyncedTime();
			TimeSpan time = TimeSpan.FromMilliseconds(miliDiff);			
			return time.TotalSeconds;
		}
		
		public static bool HasTimeEnded(long miliSeconds)
		{
			double miliDiff = miliSeconds - SyncedTime();
			TimeSpan time = TimeSpan.FromMilliseconds(miliDiff);
			
			return time.TotalMilliseconds < 0;
		}

		/// <summary>
		/// Shows only the two largest units, or one unit if the second is zero: 1 day 3 h gives "1d
		/// 03h", 5 min 0 s gives "5m", and anything under a minute gives a value like "42s".
		/// </summary>
		public static string FormatTimeSpan(TimeSpan timeSpan){
			string strAux = string.Empty;
			int days = timeSpan.Days;
			int hours = timeSpan.Hours;
			int minutes = timeSpan.Minutes;
			int seconds = timeSpan.Seconds;

			if(days > 0){
				if(hours > 0){
					strAux = string.Format("{0:0}d {1:00}h", days, hours);
				}else{
					strAux = string.Format("{0:0}d", days);
				}
			}else if(hours > 0){
				if(minutes > 0){
					strAux = string.Format("{0:00}h {1:00}m", hours, minutes);
				}else{
					strAux = string.Format("{0:0}h", hours);
				}
			}else if(minutes > 0){
				if(seconds > 0){
					strAux = string.Format("{0:00}m {1:00}s", minutes, seconds);
				}else{
					strAux = string.Format("{0:0}m", minutes);
				}
			}else{
				strAux = string.Format("{0:00}s", seconds);
			}
		
			return strAux;
		}

		/// <summary>
		/// Same as FormatTimeSpan for days, but below a day it uses colons: 2 h 15 min gives
		/// "02:15", 5 min 0 s gives "5:00", and 42 s gives "00:42".
		/// </summary>
		public static string FormatTimeSpanWithColon(TimeSpan timeSpan){
			string strAux = string.Empty;
			int days = timeSpan.Days;
			int hours = timeSpan.Hours;
			int minutes = timeSpan.Minutes;
			int seconds = timeSpan.Seconds;
			
			if(days > 0){
				if(hours > 0){
					strAux = string.Format("{0:0}d {1:00}h", days, hours);
				}else{
					strAux = string.Format("{0:0}d", days);
				}
			}else if(hours > 0){
				if(minutes > 0){
					strAux = string.Format("{0:00}:{1:00}", hours, minutes);
				}else{
					strAux = string.Format("{0:0}h", hours);
				}
			}else if(minutes > 0){
				if(seconds > 0){
					strAux = string.Format("{0:00}:{1:00}", minutes, seconds);
				}else{
					strAux = string.Format("{0:0}:{1:00}", minutes, seconds);
				}
			}else{
				strAux = string.Format("{0:00}:{1:00}", minutes, seconds);
			}
			
			return strAux;
		}

		public static long GetEpochNow()
		{
			TimeSpan span = DateTime.Now.ToUniversalTime() - new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			return (long)span.TotalSeconds;
		}

		public static DateTime GetDateFromEpoch(long epochTime)
		{
			DateTime date = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			date = date.AddSeconds(epochTime);
			return date;
		}

		public static DateTime GetDateFromEpoch(double epochTime)
		{
			DateTime date = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			date = date.AddMilliseconds(epochTime);
			return date;
		}

		public static DateTime GetEpochNowDate()
		{
			// Goes through the long overload, so the result is a UTC date with the fractional
			// second dropped.
			return GetDateFromEpoch(GetEpochNow());
		}

		/// <summary>
		/// time is in epoch seconds; only UTC calendar dates are compared, so 23:59 one day and
		/// 00:01 the next already count as one day.
		/// </summary>
		public static bool HasOneDayPass(long time){
			DateTime lastTimeDate = GetDateFromEpoch(time);
			
			DateTime nowTimeDate = GetEpochNowDate();          
			TimeSpan tp = nowTimeDate.Date.Subtract(lastTimeDate.Date);
			
			return tp.TotalDays >= 1;
		}

		public static bool HasMilSecondsPass(string serverTime, int milisecods){

			// Drops "GMT" and the character before it. The string must contain "GMT", since
			// otherwise the Substring length is negative and the call throws.
			serverTime = serverTime.Substring(0,serverTime.IndexOf("GMT") - 1);
			
			DateTime dateTime;
			if (DateTime.TryParseExact(serverTime,"ddd MMM dd yyyy HH:mm:ss" , CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime)) {
				// Elapsed time runs from the parsed moment to the local UTC clock, not the synced
				// one.
				return GetEpochNowDate().Subtract(dateTime).TotalMilliseconds >= milisecods;
			}else{
				Debug.Log("Error parsing server activityTime");
				return false;
			}
		}
		
		public static bool IsFromToday(string time){
			DateTime timeDate = GetDateFromEpoch(SyncedTime());			
			DateTime timeStamp;

			// yyyyMMdd: 20140209
			if (DateTime.TryParseExact(time,"yyyyMMdd" , null, DateTimeStyles.None, out timeStamp)) {
				TimeSpan tp = timeStamp.Date.Subtract(timeDate.Date);			
				return Math.Abs(tp.TotalDays) > 0;
			}else{
			
				return false;
			}		
		}

		public static string RemainingTimeTillTomorrow(out bool hasEnded){
			// Next UTC midnight after the synced time; the Add calls strip hours, minutes and
			// seconds, but the sub-second part stays.
			DateTime tomorrow = GetDateFromEpoch(SyncedTime()).AddDays(1);
			tomorrow = tomorrow.AddHours(-tomorrow.Hour).AddMinutes(-tomorrow.Minute).AddSeconds(-tomorrow.Second);

			DateTime now = GetEpochNowDate();
			TimeSpan timeToTomorrow = tomorrow.Subtract(now);
			hasEnded = timeToTomorrow.TotalMilliseconds < 0;
			return string.Format("{0:D2}:{1:D2}:{2:D2}", timeToTomorrow.Hours, timeToTomorrow.Minutes, timeToTomorrow.Seconds);
		}		

		public static double RemainingSecondsTillTomorrow(){
			DateTime tomorrow = GetDateFromEpoch(SyncedTime()).AddDays(1);
			tomorrow = tomorrow.AddHours(-tomorrow.Hour).AddMinutes(-tomorrow.Minute).AddSeconds(-tomorrow.Second);
			
			DateTime now = GetEpochNowDate();
			TimeSpan timeToTomorrow = tomorrow.Subtract(now);
			return timeToTomorrow.TotalSeconds;
		}		
	}
}
