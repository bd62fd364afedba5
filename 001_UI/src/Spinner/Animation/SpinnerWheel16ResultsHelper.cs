namespace Spinner.Animation
{
	/// <summary>
	/// This classes provide information about the correct angle for each result on the 16 section wheel animation.
	/// </summary>
	public class SpinnerWheel16ResultsHelper : SpinnerWheelResultsHelper
	{
		public SpinnerWheel16ResultsHelper():base()
		{
			// Sixteen sections of 22.5 degrees, 16 × 22.5 = 360; section i sits at 360 - 22.5 × i,
			// so index 3 (Steal) is 292.5.
			m_AngleBetweenResults = -22.5f; // From 360 (start angle) to ... (results increment by) this angle

			// The order must match the wheel art. Each money value appears twice, and lookups
			// return the first occurrence.
			m_WheelResultOrder = new [] {	SpinnerResult.ResultType.Money_5000,
				SpinnerResult.ResultType.Money_50000,
				SpinnerResult.ResultType.Money_10000,
				SpinnerResult.ResultType.Steal,
				SpinnerResult.ResultType.Money_25000,
				SpinnerResult.ResultType.Money_100000,
				SpinnerResult.ResultType.Money_1000,
				SpinnerResult.ResultType.Defend,
				SpinnerResult.ResultType.Money_5000,
				SpinnerResult.ResultType.Money_50000,
				SpinnerResult.ResultType.Money_10000,
				SpinnerResult.ResultType.Energy,
				SpinnerResult.ResultType.Money_25000,
				SpinnerResult.ResultType.Money_100000,
				SpinnerResult.ResultType.Money_1000,
				SpinnerResult.ResultType.Attack
			};
		}
	}
}
