/*
 * Keeps the local user's spin energy and refill countdown in step with time and with wheel spins.
 * A single DoTick enumerator, created in Awake and started by StartTicking, calls Tick once a
 * second, and spin events call Tick immediately after adjusting energy. Tick adds energy for each
 * elapsed refill frame up to MaxSpinAmount. It then pushes the count and the countdown, full or
 * extra-spins text to the wheel HUD and UIManager.
 */
using UnityEngine;
using System.Collections;

using Core;
using Utils;
using Network;
using Messages;
using UI;

namespace Manager
{
	public class EnergyManager : Singleton<EnergyManager>
	{
		#region SELECTED SECTIONS

		[SerializeField] private WheelUIManager wheelUIManager;

		#endregion
		
		#region PRIVATE PROPERTY
		
		private IEnumerator m_Tick;
		
		private int m_LastEnergy;
		private bool hideTimer;

		/// <summary>
		/// After Start this holds a format string with a literal "{0}" left for Tick to fill with
		/// the seconds text.
		/// </summary>
		private string c_MoreSpinsText = string.Empty;
		
		#endregion

		#region UNITY CALLS

		protected override void Awake()
		{
			base.Awake();

			m_Tick = DoTick();
		}

		protected override void Start()
		{
			base.Start ();
			
			// Passing "{0}" as an argument keeps a placeholder in the result for the second
			// formatting pass in Tick.
			c_MoreSpinsText = string.Format(Language.Get("WHEEL_HUD_MORE_SPINS_IN"), Constants.EnergyAmountPerTimeFrame, "{0}");
		}

		protected override void OnEnable()
		{
			base.OnEnable ();

			Wheel.OnSpinStart += OnSpinStart;
			Wheel.OnSpinFinished += OnSpinFinished;
		}
		
		protected override void OnDisable()
		{
			base.OnDisable ();

			Wheel.OnSpinStart -= OnSpinStart;
			Wheel.OnSpinFinished -= OnSpinFinished;

			// The same enumerator object is stopped here and can be passed to StartCoroutine again
			// by StartTicking.
			StopCoroutine(m_Tick);
		}

		/// <summary>
		/// Energy is spent locally as soon as a valid spin starts, before any spin payload arrives.
		/// </summary>
		private void OnSpinStart(bool valid)
		{
			if(valid == false)
			{
				return;
			}

			int energy = GameManager.instance.localUser.energy;
			GameManager.instance.localUser.energy--;
			int newEnergy = GameManager.instance.localUser.energy;

			//NOTE: needed due to the timer synchronization is not exactly accurate
			if(newEnergy == 49 && energy == 50)
			{
				hideTimer = true;
			}
			else
			{
				hideTimer = false;
			}

			Tick();
		}

		/// <summary>
		/// A null payload means the spin produced no result, so the energy taken in OnSpinStart is
		/// given back.
		/// </summary>
		private void OnSpinFinished (SpinPayload payload)
		{
			hideTimer = false;

			if(payload == null)
			{
				GameManager.instance.localUser.energy++;
				Tick();
			}
		}

		private void Update()
		{			
			// Records energy only while no wheel exists or it is not spinning.
			if(!GameReferences.instance.wheelManager || !GameReferences.instance.wheelManager.spinning)
			{
				m_LastEnergy = GameManager.instance.localUser.energy;
			}
		}

		#endregion

		public void StartTicking()
		{
			StartCoroutine(m_Tick);
		}

		public void ShowTimer()
		{
			hideTimer = false;
		}
		
		public void ForceRebuildName ()
		{
			if(wheelUIManager != null)
			{
				wheelUIManager.RefreshFatCatName();
			}
		}

		public void Tick()
		{
			User user = GameManager.instance.localUser;
			int maxSpinAmount = Constants.MaxSpinAmount;
			long refillTimeFrame = Constants.EnergyTimeFrame;
			int energyPerTick = Constants.EnergyAmountPerTimeFrame;

			double now = TimeHelper.SyncedTime();

			// With no refill timer set, no refill is computed and the timer text is cleared.
			if(user.energyRefillTimer == 0)
			{
				//wait
				wheelUIManager.UpdateEnergyTimer(string.Empty);
				UIManager.instance.UpdateEnergy(user.energy);
				return;
			}

			if(user.energy == maxSpinAmount)
			{
				wheelUIManager.UpdateEnergyTimer(Language.Get("WHEEL_HUD_FULL_ENERGY"));
			}
			else if(user.energy > maxSpinAmount)
			{
				wheelUIManager.UpdateEnergyTimer(string.Format(Language.Get("WHEEL_HUD_EXTRA_SPINS"), user.energy - maxSpinAmount));
			}
			else
			{
				bool changes = false;

				// Adds energy for each whole frame that has passed. Example: energy 45, 1 per
				// tick, max 50, timer 100, frame 300, now 750. The loop goes 100→400 (46), then
				// 400→700 (47), then 700→1000 (48), and stops because 750 < 1000.
				while(now > user.energyRefillTimer)
				{
					changes = true;

					user.energy += energyPerTick; 
					user.energyRefillTimer += refillTimeFrame;

					//check if limit is reached
					if(user.energy >= maxSpinAmount)
					{
						// Clamps overshoot, for instance when energyPerTick is greater than 1.
						user.energy = Mathf.Min(user.energy, maxSpinAmount);

						break;
					}
				}

				if(changes)
				{
					VideoRewardManager.instance.UpdateEnergy(true);
				}

				bool h;
				// The second output is not used here.
				string seconds = TimeHelper.TimeToSeconds ((double)user.energyRefillTimer, out h);

				if(hideTimer)
				{
					wheelUIManager.UpdateEnergyTimer(string.Empty);
				}
				else
				{
					wheelUIManager.UpdateEnergyTimer(string.Format(c_MoreSpinsText, seconds));
				}
			}

			UIManager.instance.UpdateEnergy(user.energy);
		}

		private IEnumerator DoTick()
		{
			while(true)
			{
				Tick();

				yield return new WaitForSeconds(1);
			}
		}
	}
}
