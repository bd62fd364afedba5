/*
 * Singleton that exposes scene references for the wheel and daily rewards; on Start it adds the
 * wheel canvas raycaster to Whitelist's graphicRaycasters when both exist.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;

public class GameReferences : Core.Singleton<GameReferences>
{
    public Transform spinnerButton;
    public Transform spinnerButtonFingerAnchor;
    public Transform wheel;
    public Wheel wheelManager;
    public GraphicRaycaster wheelCanvasRaycaster;

    public Manager.DailyRewardManager dailyRewardManager;

    protected override void Start()
    {
        base.Start();

        if (Whitelist.instance && wheelCanvasRaycaster)
            Whitelist.instance.graphicRaycasters.Add(wheelCanvasRaycaster);
    }
}
