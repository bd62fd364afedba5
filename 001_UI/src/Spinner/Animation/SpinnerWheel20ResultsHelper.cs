namespace Spinner.Animation
{
    /// <summary>
    /// This classes provide information about the correct angle for each result on the 20 section wheel animation.
    /// </summary>
    public class SpinnerWheel20ResultsHelper : SpinnerWheelResultsHelper
    {
        public SpinnerWheel20ResultsHelper() : base()
        {
            // Twenty sections of 18 degrees, but only ten results are listed, so index 10 and
            // above reads past the end of this array.
            m_AngleBetweenResults = -18f; // From 360 (start angle) to ... (results increment by) this angle
            
            // Order must match the wheel animation; section i sits at 360 - 18 × i degrees.
            m_WheelResultOrder = new [] {	SpinnerResult.ResultType.Money_25000,
					SpinnerResult.ResultType.Steal,
					SpinnerResult.ResultType.Money_10000,
					SpinnerResult.ResultType.Money_5000,
					SpinnerResult.ResultType.Attack,
					SpinnerResult.ResultType.Money_1000,
					SpinnerResult.ResultType.Money_100000,
					SpinnerResult.ResultType.Energy,
					SpinnerResult.ResultType.Money_50000,
					SpinnerResult.ResultType.Defend
            };
        }
    }
}
