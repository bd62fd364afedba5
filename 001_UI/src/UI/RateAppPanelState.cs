/*
 * Names the three states a rate-app panel can be in.
 */
namespace UI
{
    public enum RateAppPanelState
    {
        Stars,
        GoToStore,
        Feedback
    }
}
