/*
 * Defines a fixed set of backend endpoints, each pairing an address string with a Target value.
 * The private constructor limits instances to the six static fields. ServerFromTarget maps a
 * Target back to its instance, so callers can store the enum and look up the address when needed.
 */
using System;

namespace Network
{
	[Serializable]
	public class Server
	{
		public enum Target
		{
			Local,
			Dani,
			Fran,
			Development,
			Preproduction,
			Production
		}

		internal static Server Local = new Server("localhost:1508", Target.Local);
		internal static Server Dani = new Server("http://192.168.1.69:1508", Target.Dani);
		internal static Server Fran = new Server("http://192.168.1.62:1508", Target.Fran);
		internal static Server Development = new Server("https://dev.backend.example:8080", Target.Development);
		internal static Server Preproduction = new Server("http://192.168.1.69:3000", Target.Preproduction);
		internal static Server Production = new Server("https://backend.example:1443", Target.Production);

		private string m_Address;
		private Target m_Target;

		private Server(string address, Target target)
		{
			m_Address = address;
			m_Target = target;
		}
			
		public string address
		{
			get
			{
				return m_Address;
			}
		}

		public Target target
		{ 
			get
			{
				return m_Target;
			}
		}
			
		internal static Server ServerFromTarget(Target target)
		{
			switch (target)
			{
				case Target.Local:
					return Local;
				case Target.Dani:
					return Dani;
				case Target.Fran:
					return Fran;
				case Target.Development:
					return Development;
				case Target.Preproduction:
					return Preproduction;
				case Target.Production:
					return Production;
				default:
					// Reached only for values outside the six named members, such as an integer
					// cast to Target.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
