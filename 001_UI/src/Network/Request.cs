/*
 * Wraps a WWW download so a Unity coroutine can yield on it. MoveNext returns true until the
 * download is done, then logs any error, runs the callback with this request and returns false.
 * Current is always null, so the coroutine just waits a frame between checks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Network
{
	public class Request : IDisposable, IEnumerator, IEnumerator<Request>
	{
		private WWW m_Www;
		private Action<Request> m_Callback;
		internal Messages.Error m_Error;

		internal Request(WWW www, Action<Request> callback)
		{
			m_Www = www;
			m_Callback = callback;
		}

		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			get
			{
				return null;
			}
		}


		void IDisposable.Dispose()
		{
			if (m_Www != null)
			{
				m_Www.Dispose();
			}
		}

		Request IEnumerator<Request>.Current
		{
			get
			{
				return null;
			}
		}
	
		public WWW www
		{
			get
			{
				return m_Www;
			}
		}

		public Messages.Error error
		{
			get
			{
				return m_Error;
			}
		}

		public bool MoveNext()
		{
			if (m_Www == null)
			{
				return false;
			}
				
			if (!m_Www.isDone)
			{
				return true;
			}

			if (!string.IsNullOrEmpty(m_Www.error))
			{
				Debug.LogError(m_Www.error);
			}

			if (m_Callback != null)
			{
				m_Callback(this);
			}

			return false;
		}
	}
}
