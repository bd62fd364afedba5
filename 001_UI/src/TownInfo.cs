using Core;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup showing a user's avatar, name and experience.
/// </summary>
public class TownInfo : MonoBehaviour
{
	Animator m_Animator;

	[SerializeField] private Image m_Avatar;
	[SerializeField] private Text m_NameText;
	[SerializeField] private TextMeshProUGUI m_XpText;

	User m_User;

	void Awake ()
	{
		m_Animator = GetComponent<Animator>();
	}

	public void Open (User user)
	{
		// Stays closed during onboarding up to step 6.
		if (OnboardingManager.instance.hasOnboarding && OnboardingManager.instance.currentStep <= 6)
			return;

		// The avatar may arrive later. The sprite is set even when success is false, but only
		// while the popup still shows this user.
		m_User = user;
		user.GetAvatar((success, sprite) =>
			{
				if (m_User == user)
					m_Avatar.sprite = sprite;
			});

		m_NameText.text = user.name;
		m_XpText.text = user.xp.ToString();

		m_Animator.SetBool("Open", true);

        AudioController.Play("sfxIn");
	}

	public void Close ()
	{
		m_Animator.SetBool("Open", false);
        AudioController.Play("sfxOut");
	}
}
