/*
 * Routes button clicks through a shared gate. The AddListener extension wraps an action so the
 * EventManager singleton decides whether it runs. The manager tracks wheel spinning from Wheel
 * events so clicks can be blocked mid-spin.
 */
using UnityEngine.UI;
using UnityEngine;
using UI;
using Core;

namespace UI
{
    public static class EventManagerExtensions
    {
        public static void AddListener(this Button btn, UnityEngine.Events.UnityAction action)
        {
            // The extension always passes isWheel as false.
            btn.onClick.AddListener(() =>
            Singleton<EventManager>.instance.ButtonClicked(action, false));
        }
    }

    public class EventManager : Singleton<EventManager>
    {
        public bool spinning;

        protected override void OnEnable()
        {
            base.OnEnable();
            Wheel.OnSpinStart += HandleOnSpinStart;
            Wheel.OnSpinFinished += HandleOnSpinFinished;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Wheel.OnSpinStart -= HandleOnSpinStart;
            Wheel.OnSpinFinished -= HandleOnSpinFinished;
        }

        void HandleOnSpinStart(bool spinStart)
        {
            spinning = spinStart;
        }

        void HandleOnSpinFinished(Messages.SpinPayload obj)
        {
            spinning = false;
        }

        /// <summary>
        /// Clicks are dropped on the Attack or Steal screen and while spinning. A wheel click sets
        /// spinning itself, so a second click before the spin events arrive is dropped too.
        /// </summary>
        public void ButtonClicked(UnityEngine.Events.UnityAction action, bool isWheel)
        {
            if (UIManager.instance.CurrentScreen == UIManager.Screen.Attack
                || UIManager.instance.CurrentScreen == UIManager.Screen.Steal)
            {
                return;
            }

            if (spinning)
            {
                return;
            }

            if (isWheel)
            {
                spinning = true;
            }

            action.Invoke();
        }
    }
}
