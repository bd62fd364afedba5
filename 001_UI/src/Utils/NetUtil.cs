using System;
using UnityEngine;

namespace Utils
{
	public static class NetUtil
	{
		static string s_DeviceIdKey = "DeviceId";

		/// <summary>
		/// This device's id: a GUID made on first use and kept in PlayerPrefs.
		/// </summary>
		public static string GetDeviceId()
		{
			string id = PlayerPrefs.GetString(s_DeviceIdKey, string.Empty);
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(s_DeviceIdKey, id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}
}
