/*
 * Runs the onboarding step where the player picks a display name and an avatar. Awake picks a
 * random two-part fallback name and shows it as the placeholder. Validate gates the submit button
 * while the player types, and Open loads the Facebook avatar into the carousel that AvatarLeft and
 * AvatarRight move through. Submit and Skip lock every control and start DoSet, which sends the
 * avatar and then the name. UpdateAvatar and UpdateName receive the responses: a null response
 * unlocks the controls and raises onNameChanged(false), while a successful name update closes the
 * screen and raises onNameChanged(true).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections;
using System;
using Facebook.Unity;

public class NameScreen : MonoBehaviour
{
	[SerializeField]
	private Button m_Submit;
	[SerializeField]
	private Button m_Skip;
	[SerializeField]
	private Button m_AvatarLeft;
	[SerializeField]
	private Button m_AvatarRight;
	[SerializeField]
	private InputField m_NameField;
	[SerializeField]
	private Image m_Avatar;

	/// <summary>
	/// Raised with false when a server update returns no response and with true once the name is
	/// stored; it is not raised when the avatar update succeeds.
	/// </summary>
	public event Action<bool> onNameChanged;
	public Button submit { get { return m_Submit; } }
	public Button skip { get { return m_Skip; } }

	private Sprite m_FbAvatar;
	/// <summary>
	/// Carousel index that is sent to the server as the avatar; it is replaced by the index
	/// ProfileManager returns on each move or load.
	/// </summary>
	private int m_CurrentSelectedAvatar = 0;
	private Animator m_Animator;

	private bool m_Changed = false;
	string m_RandomName = "MrCatz";
	private string[] m_RandomNames = { "Bella", "Chloe", "Lucys", "Molly", "Kitty", "Oreo", "Gizmo", "Luna", "Simba", "Angel", "Tiger", "Jack", "Lily", "Toby", "Lokis", "Baby", "Missy", "Zoe", "Coco" };
	/// <summary>
	/// Whether the Facebook avatar loaded; it stays false until the callback in Open runs, and it
	/// is passed to every carousel call.
	/// </summary>
	bool couldLoad = false;

	private string GetRandomName()
	{
		// Joins two independently drawn names, so the same name can repeat, e.g. "LunaLuna"; Range
		// with ints excludes the upper bound, which keeps both indices inside the array.
		return m_RandomNames[UnityEngine.Random.Range(0, m_RandomNames.Length)] + m_RandomNames[UnityEngine.Random.Range(0, m_RandomNames.Length)];
	}

	public void AvatarLeft()
	{
		m_CurrentSelectedAvatar = ProfileManager.instance.MoveAvatarCarrousel(m_CurrentSelectedAvatar - 1, m_Avatar, m_FbAvatar, couldLoad);
	}

	public void AvatarRight()
	{
		m_CurrentSelectedAvatar = ProfileManager.instance.MoveAvatarCarrousel(m_CurrentSelectedAvatar + 1, m_Avatar, m_FbAvatar, couldLoad);
	}

	private void Awake()
	{
		m_Animator = GetComponent<Animator>();
		// Submit stays locked until Validate first accepts the typed text.
		m_Submit.interactable = false;


		m_RandomName = GetRandomName();

		m_NameField.placeholder.GetComponent<Text>().text = m_RandomName;
	}

	public void Submit()
	{
		AudioController.Play("sfxBtnClick");

		// An empty field sends the placeholder name, the same one Skip sends.
		var name = string.IsNullOrEmpty(m_NameField.text) ? m_RandomName : m_NameField.text;

		// Every control is locked so no second request starts while DoSet runs; only a null server
		// response unlocks them again.
		m_Submit.interactable = false;
		m_NameField.interactable = false;
		m_Skip.interactable = false;
		m_AvatarLeft.interactable = false;
		m_AvatarRight.interactable = false;

		Metrics.AnalyticsHelper.instance.LogOnboarding(UI.UIManager.instance.CurrentScreen, "OB_OkPressed", null);

		Set(name, null, m_CurrentSelectedAvatar);
	}

	public void Skip()
	{
		AudioController.Play("sfxBtnClick");

		m_Submit.interactable = false;
		m_NameField.interactable = false;
		m_Skip.interactable = false;
		m_AvatarLeft.interactable = false;
		m_AvatarRight.interactable = false;

		Metrics.AnalyticsHelper.instance.LogOnboarding(UI.UIManager.instance.CurrentScreen, "OB_SkipPressed", null);

		Set(m_RandomName, null, m_CurrentSelectedAvatar);
	}

	public void Validate(string input)
	{
		// OB_NameChanged is logged only for the first edit, because m_Changed is never reset to
		// false.
		if (!m_Changed)
		{
			Metrics.AnalyticsHelper.instance.LogOnboarding(UI.UIManager.instance.CurrentScreen, "OB_NameChanged", null);
		}

		m_Submit.interactable = IsValid(input);
		m_Changed = true;
	}

	public bool IsValid(string input)
	{
		// Accepts 3 to 10 characters whose first is not a space: "Bob" passes, while " Bob" and
		// "Bo" fail, and "." does not match line breaks.
		return Regex.IsMatch(input, @"^[^\ ].{2,9}$");
	}

	#region Update Requests
	private void UpdateName(Messages.NamePayload req, Messages.NamePayload res)
	{
		if (res == null)
		{
			m_AvatarLeft.interactable = true;
			m_AvatarRight.interactable = true;
			m_NameField.interactable = true;
			m_Skip.interactable = true;

			// Re-runs the regex on the current text so the submit button comes back only if the
			// kept input is valid; this also sets m_Changed.
			Validate(m_NameField.text);

			if (onNameChanged != null)
			{
				onNameChanged(false);
			}

			return;
		}

		Metrics.AnalyticsHelper.instance.LogOnboarding(UI.UIManager.instance.CurrentScreen, "OB_NameSet", null);

		// Uses the name the server returned, not the one that was sent.
		UI.UIManager.instance.UpdateUserName(res.user.name);

		Close();

		if (onNameChanged != null)
		{
			onNameChanged(true);
		}
	}

	private void UpdateAvatar(Messages.AvatarPayload req, Messages.AvatarPayload res)
	{
		if (res == null)
		{
			m_AvatarLeft.interactable = true;
			m_AvatarRight.interactable = true;
			m_NameField.interactable = true;
			m_Skip.interactable = true;

			Validate(m_NameField.text);

			if (onNameChanged != null)
			{
				onNameChanged(false);
			}

			return;
		}

		UI.UIManager.instance.UpdateUserAvatar(m_Avatar.sprite);
	}
	#endregion

	private Coroutine Set(string name, string email, int avatar)
	{
		return StartCoroutine(DoSet(name, email, avatar));
	}

	IEnumerator DoSet(string name, string email, int avatar)
	{
		// The avatar goes first; if it fails the coroutine stops, so the name request is never
		// sent.
		yield return StartCoroutine(Network.Client.instance.SetAvatar(GameManager.instance.localUser.id, avatar, UpdateAvatar));

		if (Network.Client.instance.lastError != null)
		{
			Debug.LogError("Set Avatar failed");
			yield break;
		}

		yield return StartCoroutine(Network.Client.instance.SetUserName(GameManager.instance.localUser.id, name, UpdateName));

		if (Network.Client.instance.lastError != null)
		{
			Debug.LogError("Set Name failed");
			yield break;
		}

		// Reached only when both requests left lastError null.
		UserExtensions.SetUserEmail();
	}

	public void Open()
	{
		m_Animator.SetBool("Open", true);
		// The carousel is filled only once this asynchronous callback runs; moves made before then
		// pass a null Facebook sprite and couldLoad false.
		GameManager.instance.localUser.GetFacebookAvatar((success, avatar) =>
		{
			couldLoad = success;
			m_FbAvatar = avatar;
			m_CurrentSelectedAvatar = ProfileManager.instance.LoadAvatar(m_Avatar, m_FbAvatar, couldLoad);
		});
	}

	public void Close()
	{
		m_Animator.SetBool("Open", false);
	}
}
