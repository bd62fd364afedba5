/*
 * HUD for the wheel screen, built on UserInfoScreen. It animates a milk slider toward the user's
 * energy and shows a text for spins above Constants.MaxSpinAmount. It also shows an energy timer
 * that other code sets, and the top fat cat's name, coins and avatar whenever UIManager raises
 * OnNewFatCatReceived. The handler is added in OnEnable and removed in OnDisable, so fat cat
 * updates arrive only while the HUD is enabled.
 */
using Core;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class WheelUIManager : UserInfoScreen
    {
        [SerializeField]
        private Text m_UserEnergyTimeText;
        [SerializeField]
        private Text m_FatCatName;
        [SerializeField]
        private Text m_UserExtraEnergyText;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_FatCatCoins;
        [SerializeField]
        private Image m_FatCatAvatar;
        [SerializeField]
        private SpriteSwapAnimator diaphragme;

        // Milk bar stuff:
        [SerializeField]
        private Slider m_MilkSlider;
        [SerializeField]
        private float m_BarTime;
        [SerializeField]
        private float m_BarModifier;
        private float m_FillDelay;

        // Top fat cat.
        string topCatName;
        
        /// <summary>
        /// Animated energy shown by the slider; it trails the real value while FadeTo runs.
        /// </summary>
        private float m_CurrentEnergy;
        private int m_EnergyWithLimits;

        protected override void OnEnable()
        {
            base.OnEnable();
            UIManager.OnNewFatCatReceived += HandleOnNewFatCatReceived;
        }


        protected override void OnDisable()
        {
            base.OnDestroy();
            UIManager.OnNewFatCatReceived -= HandleOnNewFatCatReceived;
        }

        void HandleOnNewFatCatReceived (Messages.User user)
        {
            UpdateFatCatInfo (user);
        }
        
        public void UpdateEnergyTimer(string newTime)
        {
            m_UserEnergyTimeText.text = newTime;
        }

        protected override void UpdateEnergy(int newEnergy)
        {
            base.UpdateEnergy(newEnergy);
            SetExtraEnergyText(newEnergy);

            // m_CurrentEnergy holds the animated value, which settles at the cap. For energy above
            // the cap it never equals newEnergy, so each call starts another fill.
            if (m_CurrentEnergy == newEnergy)
                return;
            
            // Rising energy waits 1.2 seconds before filling; falling energy drains at once.
            if (m_CurrentEnergy < newEnergy)
                m_FillDelay = 1.2f;
            else
                m_FillDelay = 0f;

            // Capping the target keeps the bar between empty and full: 7 spins with a cap of 5
            // fill the bar to 5.
            m_EnergyWithLimits = Mathf.Clamp(newEnergy, 0, Constants.MaxSpinAmount);

            StartCoroutine("FadeTo");
        }
        
        protected override void SpinStart(bool hasSpin)
        {
            base.SpinStart(hasSpin);
            // Shows the extra count as if one spin had already been spent, using the user's energy
            // (the animated value stops at the cap).
            SetExtraEnergyText(GameManager.instance.localUser.energy - 1);
        }

        public void UpdateFatCatInfo(Messages.User user)
        {
            topCatName = user.Name();
            diaphragme.PlaySpriteAnimation();
            RefreshFatCatName();
            m_FatCatCoins.text = Formater.ToSignedCurrency(user.coins);
            // The avatar arrives in a callback, possibly after the name and coins have already
            // changed.
            user.GetAvatar((success, avatar) =>
            {
                m_FatCatAvatar.sprite = avatar;
            });
        }

        public void RefreshFatCatName()
        {
            m_FatCatName.text = topCatName;
            // Asks the font to place the name's glyphs in its texture at this size and style, then
            // tells the Text to rebuild, so characters new to a dynamic font get drawn.
            m_FatCatName.font.RequestCharactersInTexture(m_FatCatName.text, m_FatCatName.fontSize, m_FatCatName.fontStyle);
            m_FatCatName.FontTextureChanged();
        }

        private void OpenMilkShop()
        {
            StoreManager.instance.OpenMilk(false);
        }

        /// <summary>
        /// Each frame closes the fraction t/m_BarTime of the remaining gap, at most all of it. The
        /// step grows as t grows, so the bar reaches the target by the end of m_BarTime.
        /// </summary>
        private IEnumerator FadeTo()
        {
            float t = 0f;

            yield return new WaitForSeconds(m_FillDelay);

            while (t <= m_BarTime)
            {
                t += Time.deltaTime;
                // Worked example: moving from 2 toward 10 with m_BarTime 1 and a 0.1-second frame,
                // the first step adds 8 × 0.1 = 0.8. Once t reaches m_BarTime the factor is 1, and
                // the value lands on the target.
                m_CurrentEnergy += (m_EnergyWithLimits - m_CurrentEnergy) * Mathf.Min(1f, t / m_BarTime);
                // Dividing by the cap gives the slider the filled fraction of the maximum energy.
                m_MilkSlider.value = m_CurrentEnergy / Constants.MaxSpinAmount;
                yield return null;
            }
        }

        private void SetExtraEnergyText(int newEnergy)
        {
            // With a cap of 5, energy 7 shows 2 extra spins; energy of 5 or less clears the text.
            if (newEnergy - Constants.MaxSpinAmount > 0)
                m_UserExtraEnergyText.text = GetExtraEnergyUIText(newEnergy);
            else
                m_UserExtraEnergyText.text = string.Empty;
        }

        private string GetExtraEnergyUIText(int newEnergy)
        {
            return string.Format(Language.Get("WHEEL_HUD_EXTRA_SPINS"), newEnergy - Constants.MaxSpinAmount);
        }
    }
}
