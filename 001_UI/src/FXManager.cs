/*
 * Plays the visual and audio feedback for wheel spin results, building, catapult attacks and daily
 * rewards, and reports when a spin's feedback has finished. While enabled it listens to
 * Wheel.OnSpinFinished, stores each payload in m_SpinPayload and sends results below 6 to the coin
 * effects and the rest to a per-result effect. Both routes end by raising OnResultSpinFinished and
 * then clearing m_SpinPayload: coins through DestroyCoinsFX after a timed Invoke, the others
 * through the HideFXs coroutine. Delayed destroy calls act on whatever instance the matching field
 * holds when they run.
 */
using System;
using System.Collections;
using Core;
using UnityEngine;
using Utils;
using UI;
using Messages;
using Network;
using Town;
using Spinner;

public class FXManager : Singleton<FXManager>
{
    [SerializeField] WheelUIManager m_Wheel_UI_Manager;
    [SerializeField] GameObject m_ResultFx;
    [SerializeField] GameObject m_CoinsFX;
    [SerializeField] GameObject m_BigPrizeFX;
    [SerializeField] GameObject m_IslandCoinsFX;
    /// <summary>
    /// Supplies position and rotation for the spin coin and big-prize effects, and the base point
    /// for the result effect.
    /// </summary>
    [SerializeField] GameObject m_CoinsFXPivot;
    [SerializeField] GameObject m_Attack_FX;
    [SerializeField] GameObject m_Steal_FX;
    [SerializeField] GameObject m_Defend_FX;
    [SerializeField] GameObject m_Spins_FX;
    [SerializeField] ParticleSystem m_Build_FX;
    [SerializeField] CatPickup m_CatPickup;
    [SerializeField] GameObject m_FlyingShieldPrefab;
    [SerializeField] GameObject tetrabickPrefab;
    [SerializeField] GameObject tophatPrefab;
    [SerializeField] GameObject healPrefab;
    [SerializeField] GameObject m_ExplosionPrefab;
    [SerializeField] LaunchObject objectLauncher;
    [SerializeField] Animation catapultAnim;
    [SerializeField] GameObject ballToFire;
    [SerializeField, Header("Daily Reward FX")] GameObject m_FlyingKeyPrefab;
    [SerializeField] GameObject m_DailyRewardFXPivot;
    [SerializeField] GameObject m_DailyRewardNoCoinsFXPivot;
    [SerializeField] GameObject m_DailyRewardTextFXPrefab;
    [SerializeField] GameObject m_FxHit;
    [SerializeField] GameObject m_FxOpen;
    [SerializeField] GameObject m_FxAppear;
    [SerializeField] GameObject m_FxReward;
    [SerializeField] GameObject m_PivotPadlock;
    [SerializeField] GameObject m_PivotStrongBox;

    /// <summary>
    /// Created on first use by ShowDailyRewardTextFX and then reused; m_DailyRewardTextFX caches
    /// its CoinsAchieved component at the same moment.
    /// </summary>
    GameObject m_DRText_FX;
    CoinsAchieved m_DailyRewardTextFX;
    /// <summary>
    /// These fields hold the latest spawned instance so that a later Invoke of the matching Destroy
    /// method can find it.
    /// </summary>
    GameObject m_ResultGO;
    GameObject m_CoinsGO;
    GameObject m_InslandCoinsGO;
    GameObject m_ExplosionGO;

    /// <summary>
    /// Set on every finished spin, null included, and cleared to null once OnResultSpinFinished has
    /// been raised.
    /// </summary>
    SpinPayload m_SpinPayload;

    /// <summary>
    /// Seconds HideFXs waits before it raises the finish event and hides the effect.
    /// </summary>
    float TIME_TO_HIDE_FX = 1.2f;

    /// <summary>
    /// Also raised by the daily reward coin path, because that path ends in DestroyCoinsFX too and
    /// passes whatever m_SpinPayload holds then.
    /// </summary>
    public static event Action<SpinPayload> OnResultSpinFinished;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removal in OnDisable, so a disabled manager gets no spin results; base
        // calls keep the Singleton's own enable and disable handling.
        Wheel.OnSpinFinished += HandleOnSpinFinished;
    }

    /// <summary>
    /// Values that match neither attack nor steal do nothing; a match also starts HideFXs with the
    /// current m_SpinPayload.
    /// </summary>
    public void LoadingFX(int userState)
    {
        if (userState == (int)GameManager.UserStates.attack)
            ShowAttackFX();
        else if (userState == (int)GameManager.UserStates.steal)
            ShowStealFX();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Wheel.OnSpinFinished -= HandleOnSpinFinished;
    }

    void HandleOnSpinFinished(SpinPayload spinPayload)
    {
        // Stored before the null check, so a null payload still clears the previous one.
        m_SpinPayload = spinPayload;

        if (spinPayload == null)
            return;

        // Result 5 plays the big prize coins, results 0 to 4 play the regular coins, and results
        // of 6 or more are cast to a result type.
        if (spinPayload.result < 6)
        {
            if (spinPayload.result == 5)// BigPrize
                InstantiateCoinsFX(true);
            else
                InstantiateCoinsFX();
        }
        else
        {
            InstantiateTextFX(spinPayload.result);
        }
    }

    void InstantiateTextFX(int spinResult)
    {
        // A value that matches none of the four cases plays nothing and starts no HideFXs, so
        // OnResultSpinFinished is not raised and m_SpinPayload stays set.
        SpinnerResult.ResultType type = (SpinnerResult.ResultType)spinResult;
        switch(type)
        {
            case SpinnerResult.ResultType.Attack:
                AudioController.Play("sfxSpinAttack");
                ShowAttackFX();
                // Attack, steal and energy ask the client to refresh; defend instead activates the
                // shield locally through TownManager.
                Client.instance.SuperRefresh();
                break;
            case SpinnerResult.ResultType.Steal:
                AudioController.Play("sfxSpinSteal");
                ShowStealFX();
                Client.instance.SuperRefresh();
                break;
            case SpinnerResult.ResultType.Defend:
                AudioController.Play("sfxSpinShield");
                TownManager.instance.ActivateShield(true, true);
                ShowDefendFX();
                break;
            case SpinnerResult.ResultType.Energy:
                AudioController.Play("sfxSpinEnergy");
                ShowEnergyFX();
                Client.instance.SuperRefresh();
                break;
        }
    }
    
    public void ShowEnergyRewardFeedback()
    {
        // Plays only the delayed heal effect, without the energy prop or any finish event.
        Invoke("LaunchHealEffect", 0.75f);
    }

    public void ThrowPickup(Transform transform,int islandLevel, int category, int level)
    {
        // Spawns 0.2 units above the source and 0.1 toward negative z, then copies the three level
        // values onto the pickup.
        var pickup = Instantiate(m_CatPickup, transform.position + Vector3.up * 0.2f + Vector3.forward * -0.1f, Quaternion.identity) as CatPickup;
        pickup.islandLevel = islandLevel;
        pickup.category = category;
        pickup.level = level;
        var rigidBody = pickup.GetComponent<Rigidbody>();
        // A coin flip picks the side; for example side -1 and a roll of 15 give a horizontal force
        // of -15 with an upward force between 40 and 100. The prefab needs a Rigidbody, since the
        // component is used without a check.
        var side = UnityEngine.Random.value > 0.5f ? 1.0f : -1.0f;
        rigidBody.AddForce(new Vector3(side * UnityEngine.Random.Range(13f, 18f), UnityEngine.Random.Range(40f, 100f), 0f));
        pickup.Pick();
    }

    IEnumerator WaitAndDestroy(ParticleSystem ps)
    {
        // Polls once per frame and destroys the effect's GameObject as soon as the system stops
        // playing.
        while (ps.isPlaying)
        {
            yield return null;
        }
        Destroy(ps.gameObject);
    }

    public void BuildFX(Transform transform)
    {
        var buildFxInstance = Instantiate<ParticleSystem>(m_Build_FX);
        // Parenting to the target's parent makes the effect a sibling of the target, placed 0.2
        // above it, turned toward the main camera and scaled to 0.2.
        buildFxInstance.transform.parent = transform.parent;
        buildFxInstance.transform.position = transform.position + Vector3.up * 0.2f;
        buildFxInstance.transform.LookAt(Camera.main.transform);
        buildFxInstance.transform.localScale = Vector3.one * 0.2f;
        // Clear then Play(true) restarts the system and its child systems from an empty state.
        buildFxInstance.Clear();
        buildFxInstance.Play(true);
        AudioController.Play("sfxConstructionLoop");
        StartCoroutine(WaitAndDestroy(buildFxInstance));
    }

    void ShowAttackFX()
    {
        if (m_Attack_FX != null)
            m_Attack_FX.SetActive(true);
        else
            m_Attack_FX.transform.SetParent(m_Wheel_UI_Manager.transform);

        ballToFire.SetActive(true);
        // The payload is captured now, so the event later carries this spin's payload even if
        // m_SpinPayload changes during the delay.
        StartCoroutine(HideFXs(TIME_TO_HIDE_FX, m_Attack_FX, m_SpinPayload));
    }

    void ShowStealFX()
    {
        GameObject tophatInst = Instantiate(tophatPrefab, new Vector3(-0.6f, -1.25f, -8), Quaternion.identity) as GameObject;
        // The prop spawns at a fixed world position and is destroyed after 1.7 seconds.
        Destroy(tophatInst, 1.7f);

        if (m_Steal_FX != null)
            m_Steal_FX.SetActive(true);
        else
        {
            m_Steal_FX.transform.SetParent(m_Wheel_UI_Manager.transform);
            m_Steal_FX.transform.position = Vector3.zero;
        }
                StartCoroutine(HideFXs(TIME_TO_HIDE_FX, m_Steal_FX, m_SpinPayload));
    }

    void ShowDefendFX()
    {
        Instantiate(m_FlyingShieldPrefab);
        if (m_Defend_FX != null)
            m_Defend_FX.SetActive(true);
        else
        {
            m_Defend_FX.transform.SetParent(m_Wheel_UI_Manager.transform);
            m_Defend_FX.transform.position = Vector3.zero;
        }

        AudioController.Play("sfxFlyingShield");

        // A second shield sound is scheduled two seconds later only while the local user has three
        // shields or fewer.
        if (GameManager.instance.localUser.shields <= 3)
            Invoke("PlayShieldSound", 2.0f);

        StartCoroutine(HideFXs(TIME_TO_HIDE_FX, m_Defend_FX, m_SpinPayload));
    }

    void PlayShieldSound()
    {
        AudioController.Play("sfxShieldPos");
    }

    void ShowEnergyFX()
    {
        GameObject tetrabickInst = Instantiate(tetrabickPrefab, new Vector3(-0.6f, -1.25f, -8), Quaternion.identity) as GameObject;
        Destroy(tetrabickInst, 1.7f);
        Invoke("LaunchHealEffect", 0.75f);
        if (m_Spins_FX != null)
            m_Spins_FX.SetActive(true);
        else
        {
            m_Spins_FX.transform.SetParent(m_Wheel_UI_Manager.transform);
            m_Spins_FX.transform.position = Vector3.zero;
        }
        StartCoroutine(HideFXs(TIME_TO_HIDE_FX, m_Spins_FX, m_SpinPayload));
    }

    void LaunchHealEffect()
    {
        Instantiate(healPrefab, new Vector3(-0.6f, -1.5f, -10), Quaternion.identity);
    }

    public void InstantiateCoinsFX(bool bigPrize = false)
    {
        // The result effect appears at once and the coins 0.1 seconds later; coins are destroyed 2
        // or 2.5 seconds after they spawn, so the finish event comes about 2.1 or 2.6 seconds
        // after this call.
        InstantiateResultFX();
       
        if (!bigPrize)
            Invoke("InstantiateCoinsRewardFX", 0.1f);
        else
            Invoke("InstantiateBigCoinsRewardFX", 0.1f);
    }

    public void InstantiateCoinsRewardFX()
    {
        m_CoinsGO = Instantiate(m_CoinsFX, m_CoinsFXPivot.transform.position, m_CoinsFXPivot.transform.rotation) as GameObject;
        AudioController.Play("sfxCoins");
        Invoke("DestroyCoinsFX", 2.0f);
    }

    public void InstantiateBigCoinsRewardFX()
    {
        m_CoinsGO = Instantiate(m_BigPrizeFX, m_CoinsFXPivot.transform.position, m_CoinsFXPivot.transform.rotation) as GameObject;
        AudioController.Play("sfxCoins");
        Invoke("DestroyCoinsFX", 2.5f);
    }

    public void InstantiateResultFX()
    {
        // Placed 0.6 above and 3 units toward negative z from the coin pivot.
        m_ResultGO = Instantiate(m_ResultFx, m_CoinsFXPivot.transform.position + new Vector3(0, 0.6f, -3.0f), m_CoinsFXPivot.transform.rotation) as GameObject;
        Invoke("DestroyResultFX", 2.0f);
    }

    public void InstantiateIslandCoinsFX(Transform pivot)
    {
        // Uses the prefab's own rotation instead of the pivot's.
        m_InslandCoinsGO = Instantiate(m_IslandCoinsFX, pivot.position, m_IslandCoinsFX.transform.rotation) as GameObject;
        Invoke("DestroyIslandCoinsFX", 3.0f);
    }

    public void DestroyResultFX()
    {
        Destroy(m_ResultGO);
    }

    public void DestroyCoinsFX()
    {
        // The event is raised before the payload is cleared, so listeners still receive it.
        if(OnResultSpinFinished != null)
            OnResultSpinFinished(m_SpinPayload);

        m_SpinPayload = null;

        Destroy(m_CoinsGO);
    }

    public void DestroyIslandCoinsFX()
    {
        Destroy(m_InslandCoinsGO);
    }

    /// <summary>
    /// Deactivates the effect rather than destroying it, so the same scene object can be shown
    /// again by the next spin.
    /// </summary>
    IEnumerator HideFXs(float delayTime, GameObject objectTohide, SpinPayload spinResult)
    {
        yield return new WaitForSeconds(delayTime);

        if (OnResultSpinFinished != null)
            OnResultSpinFinished(spinResult);

        m_SpinPayload = null;
        objectTohide.SetActive(false);
    }   

    public Coroutine LaunchProjectile(Transform targetPosition)
    {
        AudioController.Play("sfxProjectile");
        // The launcher's coroutine is returned so callers can yield on it until the projectile
        // finishes.
        return objectLauncher.Launch(targetPosition);
    }

    public void CatapultFireAnim(Transform targetTransform)
    {
        StartCoroutine(RotateObject(targetTransform));
    }

    /// <summary>
    /// Turns the catapult only around the vertical axis toward the target, then plays its
    /// animation.
    /// </summary>
    IEnumerator RotateObject(Transform target)
    {
        Vector3 lookPos = target.position - catapultAnim.gameObject.transform.position;
        // Zeroing the height difference and keeping the current x and z angles leaves yaw as the
        // only change.
        lookPos.y = 0;
        Quaternion targetRotation = Quaternion.LookRotation(lookPos);
        Vector3 eulerTarget = targetRotation.eulerAngles;
        eulerTarget.x = catapultAnim.gameObject.transform.rotation.eulerAngles.x;
        eulerTarget.z = catapultAnim.gameObject.transform.rotation.eulerAngles.z;
        targetRotation = Quaternion.Euler(eulerTarget);

        float t = 0.0f;
        while(t < 1.0f)
        {
            // t grows by twice the frame time, so the turn lasts about half a second; at 60 frames
            // per second t rises by about 0.033 per frame, taking roughly 30 frames.
            t += Time.deltaTime * 2.0f;
            // Each frame slerps from the current rotation, not the start, so the catapult closes
            // on the target faster as t grows.
            catapultAnim.gameObject.transform.rotation = Quaternion.Slerp(catapultAnim.gameObject.transform.rotation, targetRotation, t);
            yield return 0;
        }
        catapultAnim.Play();
    }

    public void InstantiateExplosionFX(Transform pivot)
    {
        m_ExplosionGO = Instantiate(m_ExplosionPrefab, pivot.position, m_ExplosionPrefab.transform.rotation) as GameObject;
        AudioController.Play("sfxExplosion");
        // The explosion is removed three seconds after it spawns.
        Invoke("DestroyExplosionFX", 3.0f);
    }

    public void DestroyExplosionFX()
    {
        Destroy(m_ExplosionGO);
    }

    public void InstantiateDailyRewardCoinsFX(string resultText, bool bigPrize = false)
    {
        // The text is shown immediately; the coin effect at the daily reward pivot follows 0.1
        // seconds later.
        ShowDailyRewardTextFX(resultText);
        if (!bigPrize)
            Invoke("InstantiateDailyRewardCoinsFX", 0.1f);
        else
            Invoke("InstantiateBigDailyRewardCoinsFX", 0.1f);
    }

    public void InstantiateSpecialDailyRewardFX(int type)
    {
        // The shield is activated and its sound is played only for type 1.
        if (type == 1) // Shields
        {
            AudioController.Play("sfxSpinShield");
            TownManager.instance.ActivateShield(true, true);
            ShowDailyRewardDefendFX();
        }
        else
            ShowDailyRewardKeyFX();
    }

    void ShowDailyRewardDefendFX()
    {
        // Shield and key both spawn at the no-coins pivot with the prefab's own rotation and share
        // the flying shield sound.
        Instantiate(m_FlyingShieldPrefab, m_DailyRewardNoCoinsFXPivot.transform.position, m_FlyingShieldPrefab.transform.rotation);
        AudioController.Play("sfxFlyingShield");
    }

    void ShowDailyRewardKeyFX()
    {
        Instantiate(m_FlyingKeyPrefab, m_DailyRewardNoCoinsFXPivot.transform.position, m_FlyingKeyPrefab.transform.rotation);
        AudioController.Play("sfxFlyingShield");
    }

    void InstantiateDailyRewardCoinsFX()
    {
        // Same timings as the spin coin effects, but placed at the daily reward pivot.
        m_CoinsGO = Instantiate(m_CoinsFX, m_DailyRewardFXPivot.transform.position, m_DailyRewardFXPivot.transform.rotation) as GameObject;
        AudioController.Play("sfxCoins");
        Invoke("DestroyCoinsFX", 2.0f);
    }

    void InstantiateBigDailyRewardCoinsFX()
    {
        m_CoinsGO = Instantiate(m_BigPrizeFX, m_DailyRewardFXPivot.transform.position, m_DailyRewardFXPivot.transform.rotation) as GameObject;
        AudioController.Play("sfxCoins");
        Invoke("DestroyCoinsFX", 2.5f);
    }

    void ShowDailyRewardTextFX(string resultText)
    {
        // Built once: parented next to the daily reward padlock parent, with its local position
        // taken from the prefab's position; later calls only update the text and reactivate it.
        if (m_DRText_FX == null)
        { 
            m_DRText_FX = Instantiate<GameObject>(m_DailyRewardTextFXPrefab);
            m_DailyRewardTextFX = m_DRText_FX.GetComponent<CoinsAchieved>();
            m_DRText_FX.transform.SetParent(GameReferences.instance.dailyRewardManager.PadLockParentTransform.parent);
            m_DRText_FX.transform.localPosition = m_DailyRewardTextFXPrefab.transform.position;
        }

        m_DailyRewardTextFX.SetText(resultText);
        m_DRText_FX.SetActive(true);
    }

    public void InstantiateHitFxDR(Transform pivot)
    {
        Instantiate(m_FxHit, pivot.position, m_FxHit.transform.rotation);
    }

    public void InstantiateOpenFx(Transform pivot)
    {
        Instantiate(m_FxOpen, pivot.position, m_FxOpen.transform.rotation);
    }

    public void InstantiateAppearFx(Transform pivot)
    {
        Instantiate(m_FxAppear, pivot.position, m_FxAppear.transform.rotation);
    }

    public void InstantiateRewardFx(Transform pivot = null)
    {
        // Without a pivot the effect uses the padlock pivot's position and rotation; with one it
        // uses the pivot's position and the prefab's own rotation.
        if(pivot != null)
            Instantiate(m_FxReward, pivot.position, m_FxReward.transform.rotation);
        else
            Instantiate(m_FxReward, m_PivotPadlock.transform.position, m_PivotPadlock.transform.rotation);
    }
}
