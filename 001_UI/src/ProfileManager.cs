/*
 * Drives the profile window: it shows the user's XP, coins, shields and name, lets the user step
 * through avatars with Left and Right, and confirms the choice with Set. Avatar index 0 means the
 * Facebook picture, and 1..N mean entries of the game's avatar list at position index − 1. Open
 * fetches the Facebook picture asynchronously and keeps the buttons disabled until it arrives. Set
 * disables them again while the server request runs. Close restores the screen that was active
 * before Open.
 */
using Core;
using Metrics;
using Network;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Utils;
using UI;

public class ProfileManager : Singleton<ProfileManager>
{

    [SerializeField] Button m_Disabling;
    [SerializeField] Image m_Avatar;
    [SerializeField] Button m_Left;
    [SerializeField] Button m_Right;
    [SerializeField] Button m_Ok;
    [SerializeField] Button m_Cancel;
    [SerializeField] TextMeshProUGUI m_Xp;
    [SerializeField] TextMeshProUGUI m_Coins;
    [SerializeField] Image[] m_Shields;
    [SerializeField] Text m_UserName;
    [SerializeField] Transform m_Window;
    private UIManager.Screen m_LastScreen;

    /// <summary>
    /// Result of the last Facebook fetch, shown by the carousel at index 0.
    /// </summary>
    private Sprite m_FbAvatar;

    /// <summary>
    /// Current selection, in the 0..N scheme; it is sent to the server by Set.
    /// </summary>
    private int m_SelectedAvatar;

    /// <summary>
    /// Whether the Facebook picture loaded. When false, index 0 is left out of the carousel.
    /// </summary>
    private bool couldLoad;

    /// <summary>
    /// Returns the index to keep as the selection. The stored index is clamped to 0..N. Index 0
    /// shows the Facebook picture if it loaded; otherwise it shows a random list entry. With 5
    /// avatars, Random.Range(1, 6) gives 1..5, and that pick is returned so the selection matches
    /// what is shown.
    /// </summary>
    public int LoadAvatar(Image avatar, Sprite fbAvatar, bool couldLoad)
    {
        int t_avatar = GameManager.instance.localUser.avatar;

        t_avatar = Mathf.Clamp(t_avatar, 0, GameManager.instance.avatarList.avatars.Count);
        
        int t_randomAvatar = t_avatar;
        if (t_avatar == 0)
        {
            if (couldLoad)
            {
                avatar.sprite = fbAvatar;
            }
            else
            {
                int t_next = Random.Range(1, GameManager.instance.avatarList.avatars.Count + 1);
                t_randomAvatar = t_next;
                avatar.sprite = GameManager.instance.avatarList.avatars[t_next - 1];
            }
        }
        else
        {
            avatar.sprite = GameManager.instance.avatarList.avatars[t_avatar - 1];
        }

        return t_randomAvatar;
    }

    /// <summary>
    /// pos is the previous selection ±1 and may be one past either end. With the Facebook picture,
    /// positions 0..N cycle with 0 as the picture: with 5 avatars, -1 becomes 5 and 6 becomes 0.
    /// Without it, positions 1..N are shifted to 0..N-1, wrapped and shifted back: 0 becomes -1,
    /// then 4, which shows avatars[4] and returns 5.
    /// </summary>
    public int MoveAvatarCarrousel(int pos, Image avatar, Sprite fbAvatar, bool couldLoad)
    {
        List<Sprite> avatars = GameManager.instance.avatarList.avatars;
        int avatarCount = couldLoad ? avatars.Count + 1 : avatars.Count;

        AudioController.Play("sfxBtnClick");

        if (!couldLoad)
            pos--;

        // Adding the count once is enough, because pos is at most one below zero.
        if (pos < 0)
            pos += avatarCount;

        int idx = pos % avatarCount;

        if (couldLoad)
        {
            if (idx == 0)
            {
                avatar.sprite = fbAvatar;
            } else
            {
                avatar.sprite = avatars[idx - 1];
            }
        }
        else
        {
            avatar.sprite = avatars[idx];
            idx++;
        }

        return idx;
    }

    public void Open()
    {
        m_Window.gameObject.SetActive(true);
        // The buttons stay disabled until the Facebook callback below turns them on again.
        Activate(false);

        AudioController.Play("sfxFold");

        m_Disabling.gameObject.SetActive(true);

        if (CameraController.instance.currentState != "Wheel")
            StartCoroutine(CameraController.instance.Animate(1));

        if (UIManager.instance.CurrentScreen == UIManager.Screen.Menu)
            UIManager.instance.AnimateMainMenu(false);

        UIManager.instance.animator.SetBool("OpenProfile", true);
        // Saved before switching screens, so that Close can restore it.
        m_LastScreen = UIManager.instance.CurrentScreen;
        UIManager.instance.CurrentScreen = UIManager.Screen.Profile;
		
        GameManager.instance.localUser.GetFacebookAvatar((success, avatar) =>
        {
            m_FbAvatar = avatar;
            couldLoad = success;
            m_SelectedAvatar = LoadAvatar(m_Avatar, m_FbAvatar, couldLoad);
            Activate(true);
        });

        m_Xp.text = GameManager.instance.localUser.xp.ToString();

        m_Coins.text = Formater.ToSignedCurrency(GameManager.instance.localUser.coins);

        var shields = GameManager.instance.localUser.shields;
        // There are three icons, one per shield; a count above 3 still shows all three.
        m_Shields[0].gameObject.SetActive(shields >= 1);
        m_Shields[1].gameObject.SetActive(shields >= 2);
        m_Shields[2].gameObject.SetActive(shields >= 3);

        m_UserName.text = GameManager.instance.localUser.name;

    }

    public void Close()
    {
        // The window is deactivated 0.23 s later, while the animator flag below is cleared
        // immediately.
        StartCoroutine(Disable(0.23f));
        Activate(false);

        AudioController.Play("sfxBtnClick");

        AudioController.Play("sfxUnfold");

        UIManager.instance.CurrentScreen = m_LastScreen;
        m_Disabling.gameObject.SetActive(false);

        UIManager.instance.animator.SetBool("OpenProfile", false);
    }

    IEnumerator Disable(float time)
    {
        yield return new WaitForSeconds(time);
        m_Window.gameObject.SetActive(false);
    }

    public void Left()
    {
        m_SelectedAvatar = MoveAvatarCarrousel(m_SelectedAvatar - 1, m_Avatar, m_FbAvatar, couldLoad);
    }

    public void Right()
    {
        m_SelectedAvatar = MoveAvatarCarrousel(m_SelectedAvatar + 1, m_Avatar, m_FbAvatar, couldLoad);
    }

    public void Set()
    {
        AudioController.Play("sfxBtnClick");
        StartCoroutine(DoSet(m_SelectedAvatar));
    }

    IEnumerator DoSet(int avatar)
    {
        Activate(false);

        // Sends the chosen index in the 0..N scheme; UpdateAvatar receives the result.
        yield return StartCoroutine(Client.instance.SetAvatar(GameManager.instance.localUser.id, avatar, UpdateAvatar));
    }

    private void UpdateAvatar(Messages.AvatarPayload req, Messages.AvatarPayload res)
    {
        // A null response counts as failure: the buttons are re-enabled for another try, and the
        // window stays open.
        if (res == null)
        {
            Activate(true);
            return;
        }

        UIManager.instance.UpdateUserAvatar(m_Avatar.sprite);
        Close();
    }

    private void Activate(bool activate)
    {
        m_Left.interactable = activate;
        m_Right.interactable = activate;
        m_Disabling.interactable = activate;
        m_Ok.interactable = activate;
        m_Cancel.interactable = activate;
    }
}
