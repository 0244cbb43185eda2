/*
 * Keeps a registry of street lights and car lights and switches them on only at night while the
 * quality level is above 0. A quality change from QualityManager stores the level, toggles the
 * flare object and switches every light at once. A polling coroutine checks every refreshRate
 * seconds for a day/night change and then calls the same handler with null, which switches lights
 * gradually instead. Each pass also sets the water colour ratio from night alone.
 */
using dalreno;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightingManager : Singleton<LightingManager>
{
    public GameObject flareManager;
    public PathologicalGames.SpawnPool pool;

    [Header("Ocean Color Settings")]
    public UltimateToonWaterC water;

    private int quality;
    private bool lightsOn;
    public float refreshRate = 60.0f;

    private List<StreetLight> lights = new List<StreetLight>();
    private List<CarLights> carLights = new List<CarLights>();

	void Start()
	{
        StartCoroutine("EnableDisable");
	}

    private void OnEnable()
    {
        QualityManager.Instance.onQualityChanged += OnQualityChanged;
    }

    private void OnDisable()
    {
        QualityManager.Instance.onQualityChanged -= OnQualityChanged;
    }

    IEnumerator EnableDisable()
    {
        yield return new WaitForSeconds(0.1f);

        while(true)
        {
            // Until the first quality event arrives, quality is 0 and polling does nothing; with
            // quality 0, lightsOn stays false and no switch is triggered.
            if(quality>0 && TOD_Sky.Instance.IsNight != lightsOn)
            {
                // Null keeps the stored quality level and selects the staggered switch below.
                OnQualityChanged(null);
            }

            yield return new WaitForSeconds(refreshRate);
        }
    }

    void OnQualityChanged(QualitySetting qs)
    {
        if (qs!=null)
        {
            quality = qs.qualityLevel;

            if (quality > 0)
            {
                flareManager.SetActive(true);
            }
            else
            {
                flareManager.SetActive(false);
            }
        }

        if (TOD_Sky.Instance.IsNight && quality > 0)
        {
            lightsOn = true;
        }
        else
        {
            lightsOn = false;
        }
        

        if (qs != null)
        {
            SetLightsInstant(lightsOn);
        }
        else
        {
            SetLights(lightsOn);
        }

        // Depends on night only, so low quality still gets the night water tint.
        if (TOD_Sky.Instance.IsNight)
        {
            water.config.colorTextureRatio = 0.90f;
        }
        else
        {
            water.config.colorTextureRatio = 0.0f;
        }
        
        water.Init();

    }

    public void AddLight(StreetLight sl)
    {
        lights.Add(sl);
        // A light registered late takes on the current state at once.
        sl.TurnOnLight(lightsOn);
    }

    public void RemoveLight(StreetLight sl)
    {
        lights.Remove(sl);
    }

    public void AddLight(CarLights cl)
    {
        carLights.Add(cl);
        cl.TurnOnLight(lightsOn);
    }

    public void RemoveLight(CarLights cl)
    {
        // Turning the light off before unregistering lets a running car pass skip it, since it is
        // already dark.
        cl.TurnOnLight(false);
        carLights.Remove(cl);
    }

    void SetLightsInstant(bool turnOn)
    {
        for (int a = 0; a < carLights.Count; a++)
        {
            carLights[a].TurnOnLight(turnOn);
        }

        for (int i = 0; i < lights.Count; i++)
        {
            lights[i].TurnOnLight(turnOn);
        }
    }

    void SetLights(bool turnOn)
    {
        // Stopping by name halts a pass still in progress, so a newer switch replaces it instead
        // of interleaving with it.
        StopCoroutine("CarLightsRoutine");
        StopCoroutine("StreetLightsRoutine");
        StartCoroutine("CarLightsRoutine", turnOn);
        StartCoroutine("StreetLightsRoutine", turnOn);
    }

    IEnumerator CarLightsRoutine(bool turnOn)
    {
        int i = 0;
        // The pass walks a copy, so a car removed meanwhile shifts no later car out of it; a
        // removed car (its light already off) is passed over.
        List<CarLights> cars = new List<CarLights>(carLights);

        while (i < cars.Count)
        {
            if (carLights.Contains(cars[i]))
            {
                cars[i].TurnOnLight(turnOn);
            }
            // Half a second per car, so 10 cars take about 5 seconds.
            yield return new WaitForSeconds(0.5f);
            i++;
        }
    }

    IEnumerator StreetLightsRoutine(bool turnOn)
    {
        int i = 0;

        // Every street light is switched in one frame; the only yield comes after the loop.
        while (i < lights.Count)
        {
            lights[i].TurnOnLight(turnOn);
            i++;
        }

        yield return null;
    }
}
