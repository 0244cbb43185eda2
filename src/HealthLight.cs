/*
 * Tints a light by the NPC's current health as a fraction of its settings health, checking once
 * per second.
 */
using UnityEngine;
using System.Collections;

public class HealthLight : MonoBehaviour
{

  public NPC npc;
  public Light light;

  public Color high;
  public Color medium;
  public Color low;
	
   	void Start ()
   	{
        StartCoroutine("LightRoutine");
   	}

    IEnumerator LightRoutine()
    {
        // If either reference is unset at start, the loop never runs and is not retried.
        if (npc != null && light != null)
        {
            while (true)
            {
                // For example health 50 of 100 gives 0.5, above 0.33 but not above 0.66, so
                // medium.
                float healthPercent = npc.Health / npc.settings.health;

                if (healthPercent > 0.66f)
                {
                    light.color = high;
                }
                else if (healthPercent > 0.33f)
                {
                    light.color = medium;
                }
                else
                {
                    light.color = low;
                }

                yield return new WaitForSeconds(1);
            }
        }
    }
}
