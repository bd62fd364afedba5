/*
 * Shows another user's town. Open starts the town-info camera view for GameManager's userToVisit
 * and reveals a return button, wired in Awake to Close. Close hides the button and animates the
 * camera back, setting the screen to Wheel only after that animation ends.
 */
using Core;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class VisitManager : Singleton<VisitManager>
{
    public Button @return;

    protected override void Awake()
    {
        base.Awake();
        @return.gameObject.SetActive(false);
        @return.onClick.RemoveAllListeners();
        @return.onClick.AddListener(Close);
    }

    IEnumerator BackToWheel()
    {
        yield return CameraController.instance.StartCoroutine(CameraController.instance.Animate(3));
        UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
    }

    public void Open()
    {
        StartCoroutine(CameraController.instance.ShowTownInfo(.25f, GameManager.instance.userToVisit));
        @return.gameObject.SetActive(true);
        UIManager.instance.CurrentScreen = UIManager.Screen.VisitTown;
    }

    public void Close()
    {
        UIManager.instance.TownInfoClose();
        @return.gameObject.SetActive(false);
        StartCoroutine(BackToWheel());
    }
}
