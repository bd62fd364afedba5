/*
 * Drives a looping sky cycle: each frame Update advances currentCycleTime by scaled frame time,
 * wraps it at dayCycleLength, and steps currentPhase through Night, Dawn, Day and Dusk as the time
 * crosses quarter boundaries that Initialize computes once. UpdateDaylight turns the position
 * within the current quarter into a 0 to 1 coefficient. That coefficient blends skybox colours on
 * a private material copy, scales the star particle limits and sets the sun's height, and the same
 * pass also turns the cloud objects. UpdateWorldTime maps the same time onto an hour number.
 * Initialize must run, through Start, before Update reads the boundaries and the material.
 */
using UnityEngine;

public class DayNightCycleController : MonoBehaviour
{
    [Header("Stars")]
    public ParticleSystem stars;        // Reference to the stars particle system.
    public ParticleSystem lowStars;     // Reference to the stars low particle system.

    [Header("Clouds system")]
    public GameObject nearClouds;
    public GameObject farClouds;

    [Header("Sun")]
    public GameObject sun;

    public float dayCycleLength;       // Day cycle duration in seconds.

    /// <summary>
    /// The current time in seconds anywhere in the day cycle.
    ///
    /// </summary>
    public float currentCycleTime;

    /// <summary>
    /// Starts as Night, the enum's zero value, unless set in the Inspector; Update moves it at most
    /// one step forward per frame, from Night to Dawn to Day to Dusk and back to Night.
    /// </summary>
    public DayPhase currentPhase;

    /// <summary>
    /// This variable alters the speed that the day cycle progresses.
    /// Effectively the number of in-game days that occur per real-life day.
    /// </summary>
    public float hoursPerDay;

    /// <summary>
    /// Time in hours past Dawn from which to start the calculation for the world time.
    /// 
    /// Example: If Dawn starts at 10:00 am and the dawnTimeOffset is 5, then
    /// the world time will be calculated beginning at 3:00 pm.
    /// </summary>
    public float dawnTimeOffset;

    /// <summary>
    /// The current time of day in hours and minutes.
    /// </summary>
    public int worldTimeHour;

    public enum DayPhase
    {
        Night = 0,
        Dawn,
        Day,
        Dusk
    }

    #region Day 

    /// <summary>
    /// Each phase blends from its own colour toward the next phase's colour; the Color1 set feeds
    /// both _SkyColor1 and _SkyColor2, and the Color3 set feeds _SkyColor3.
    /// </summary>
    public Color fullDawnColor1;
    public Color fullDayColor1;
    public Color fullDuskColor1;
    public Color fullNightColor1;

    public Color fullDawnColor2;
    public Color fullDayColor2;
    public Color fullDuskColor2;
    public Color fullNightColor2;

    public Color fullDawnColor3;
    public Color fullDayColor3;
    public Color fullDuskColor3;
    public Color fullNightColor3;
    #endregion

    public Material skyboxMaterialAsset;

    /// <summary>
    /// Per-instance copy of skyboxMaterialAsset made in Initialize, so the per-frame colour writes
    /// go to the copy rather than the shared asset.
    /// </summary>
    private Material mSkyboxMaterial;
    private Vector3 sunPos;

    private float dawnTime;
    private float dayTime;
    private float duskTime;
    private float nightTime;
    private float quarterDay;

    private float lightIntensity;
    private Color colorGradient1_2;
    private float coef;

    private void Initialize()
    {
        // Splits the cycle into four equal quarters. With the Reset default of 405 seconds,
        // quarterDay is 101.25, so dawn starts at 0, day at 101.25, dusk at 202.5 and night at
        // 303.75. They are set only here, so changing dayCycleLength later does not move them.
        quarterDay = dayCycleLength * 0.25f;
        dawnTime = 0.0f;
        dayTime = dawnTime + quarterDay;
        duskTime = dayTime + quarterDay;
        nightTime = duskTime + quarterDay;

        mSkyboxMaterial = Instantiate<Material>(skyboxMaterialAsset);
        RenderSettings.skybox = mSkyboxMaterial;
    }

    /// <summary>
    /// Unity calls this when the component is first added or reset in the Inspector; it only fills
    /// defaults and does not run Initialize.
    /// </summary>
    void Reset()
    {
        dayCycleLength = 405.0f;
        hoursPerDay = 24.0f;
        dawnTimeOffset = 3;
    }

    void Start()
    {
        Initialize();
    }	

    void Update()
    {	
        //Change Phase
        if (currentCycleTime > nightTime && currentPhase == DayPhase.Dusk) SetNight();      //Night   
        else if (currentCycleTime > duskTime && currentPhase == DayPhase.Day) SetDusk();    //Dusk
        else if (currentCycleTime > dayTime && currentPhase == DayPhase.Dawn) SetDay();     //Day
        else if (currentCycleTime > dawnTime && currentCycleTime < dayTime && currentPhase == DayPhase.Night) SetDawn(); //Dawn

        // The phase is settled before the daylight pass so the coefficient is measured against the
        // right quarter. Night moves to Dawn only once the time has wrapped back below dayTime.
        UpdateWorldTime();
        UpdateDaylight();
		// Time advances after this frame's values are applied, scaled by DaySpeed; at 2 a
		// 405-second cycle takes about 202.5 real seconds. The modulo wraps it back into the range
		// from 0 up to dayCycleLength.
		currentCycleTime += Time.deltaTime * Utils.Constants.DaySpeed;
        currentCycleTime = currentCycleTime % dayCycleLength;
    }

    public void SetDawn()
    {
        currentPhase = DayPhase.Dawn;
    }

    public void SetDay()
    {
        currentPhase = DayPhase.Day;

        // Hides the stars as soon as Day begins; UpdateDaylight repeats this on every Day frame.
        if (stars != null)
        {
            stars.maxParticles = 0;
            lowStars.maxParticles = 0;
        }
    }

    public void SetDusk()
    {
        currentPhase = DayPhase.Dusk;
    }

    public void SetNight()
    {
        currentPhase = DayPhase.Night;
    }

    private void UpdateDaylight()
    {
        float currentCoef;
        float sunY = 0.0f;

        // coef is the fraction of the current quarter that has elapsed, 0 at the phase start and
        // nearing 1 at its end. For example, at time 151.875 in Day it is (151.875 - 101.25) /
        // 101.25 = 0.5.
        switch (currentPhase)
        {
            case DayPhase.Dawn:
                currentCoef = (currentCycleTime - dawnTime);
                coef = currentCoef / quarterDay;
                colorGradient1_2 = Color.Lerp(fullDawnColor1, fullDayColor1, coef);
                mSkyboxMaterial.SetVector("_SkyColor1", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor2", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor3", Color.Lerp(fullDawnColor3, fullDayColor3, coef));

                //stars off
                if (stars != null)
                {
                    stars.maxParticles = 0;
                    lowStars.maxParticles = 0;
                }

                // The sun's height runs from -160 to 15 over Dawn, 15 to -50 over Day, -50 to -140
                // over Dusk and -140 to -160 over Night, so each phase ends where the next begins.
                sunY = Mathf.Lerp(-160, 15, coef);
                break;
            case DayPhase.Day:
                currentCoef = (currentCycleTime - dayTime);
                coef = currentCoef / quarterDay;
                colorGradient1_2 = Color.Lerp(fullDayColor1, fullDuskColor1, coef);
                mSkyboxMaterial.SetVector("_SkyColor1", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor2", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor3", Color.Lerp(fullDayColor3, fullDuskColor3, coef));

                //stars off
                if (stars != null)
                {
                    stars.maxParticles = 0;
                    lowStars.maxParticles = 0;
                }

                sunY = Mathf.Lerp(15, -50, coef);
                break;
            case DayPhase.Dusk:
                currentCoef = (currentCycleTime - duskTime);
                coef = currentCoef / quarterDay;

                //Skybox Material
                colorGradient1_2 = Color.Lerp(fullDuskColor1, fullNightColor1, coef);
                mSkyboxMaterial.SetVector("_SkyColor1", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor2", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor3", Color.Lerp(fullDuskColor3, fullNightColor3, coef));

                //Stars
                if (stars != null)
                {
                    // The star limits grow from 0 at the start of dusk to 100 and 20 at its end,
                    // and Night continues from those values.
                    stars.maxParticles = Mathf.RoundToInt(Mathf.Lerp(0, 100, coef));
                    lowStars.maxParticles = Mathf.RoundToInt(Mathf.Lerp(0, 20, coef));
                }

                sunY = Mathf.Lerp(-50, -140, coef);
                break;
            case DayPhase.Night:
                currentCoef = (currentCycleTime - nightTime);
                coef = currentCoef / quarterDay;

                //SkyboxMaterial
                colorGradient1_2 = Color.Lerp(fullNightColor1, fullDawnColor1, coef);
                mSkyboxMaterial.SetVector("_SkyColor1", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor2", colorGradient1_2);
                mSkyboxMaterial.SetVector("_SkyColor3", Color.Lerp(fullNightColor3, fullDawnColor3, coef));

                //Stars
                if (stars != null)
                {
                    // Halfway through Night, coef 0.5 gives 300 stars and 110 low stars; at Dawn
                    // both drop straight to 0.
                    stars.maxParticles = Mathf.RoundToInt(Mathf.Lerp(100, 500, coef));
                    lowStars.maxParticles = Mathf.RoundToInt(Mathf.Lerp(20, 200, coef));
                }

                sunY = Mathf.Lerp(-140, -160, coef);
                break;
        }

        // Only the y coordinate changes; x and z keep whatever the sun object already has.
        sunPos = sun.transform.position;
        sunPos.y = sunY;
        sun.transform.position = sunPos;

        //Clouds system
        float cloudsSpeed = Time.deltaTime * Utils.Constants.DaySpeed / dayCycleLength * 360f * 0.2f;
        nearClouds.transform.Rotate(Vector3.up * cloudsSpeed * 2f, Space.World);
        farClouds.transform.Rotate(Vector3.up * cloudsSpeed, Space.World);
    }

    private void UpdateWorldTime()
    {
        // Takes the fraction of the cycle times hoursPerDay, rounds it up, shifts it by
        // dawnTimeOffset, wraps it and makes it 1-based, giving 1 to hoursPerDay. With defaults
        // 405, 24 and 3, time 0 gives (0 + 3) % 24 + 1 = 4, and time 202.5 gives ceil(12) + 3 =
        // 15, so 16. Time 404 gives ceil(23.94) = 24, then 27 % 24 = 3, so 4.
        worldTimeHour = (int)((Mathf.Ceil((currentCycleTime / dayCycleLength) * hoursPerDay) + dawnTimeOffset) % hoursPerDay) + 1;
    }
}
