using System;

namespace Spinner
{
	public class SpinnerResult
	{
		/// <summary>
		/// Ten names in the enum, so this gives 10.
		/// </summary>
		static int enumLength = Enum.GetNames(typeof(ResultType)).Length;

		public static int ResultTypeLength
		{
			get { return enumLength; }
		}

		/// <summary>
		/// Be aware of the order as it is used by wheel controller for results angle index. Must Match wheel animation.
		/// </summary>
		/// <returns>The as string.</returns>
		/// <param name="result">Result.</param>
		public static string ResultAsString(int result)
		{
			switch (result)
			{
				case 0: 
					return "1.000";
				case 1: 
					return "5.000";
				case 2: 
					return "10.000";
				case 3: 
					return "25.000";
				case 4: 
					return "50.000";
				case 5: 
					return "100.000";
				case 6: 
					return "Attack";
				case 7: 
					return "Steal";
				case 8: 
					return "Defend";
				case 9: 
					return "Energy";
		
			}

			return string.Empty;
		}

		/// <summary>
		/// The integer values are the ones sent in the server result and cast directly, so
		/// reordering breaks both mapping and the success check.
		/// </summary>
		public enum ResultType
		{
			Money_1000 = 0,
			Money_5000,
			Money_10000,
			Money_25000,
			Money_50000,
			Money_100000,
			Attack,
			Steal,
			Defend,
			Energy
		}
	}
}
