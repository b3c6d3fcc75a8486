/*
 * Turns this shadow object toward a blend of the main light's reverse direction and the directions
 * to nearby point lights. An object named "MainLight" must exist when Start runs.
 */
using UnityEngine;
using System.Collections;

public class BlobShadow : MonoBehaviour 
{
    Light mainLight;

    public float influenceDistance = 5;

	[ExecuteInEditMode] 
    void Start()
    {
        mainLight = GameObject.Find("MainLight").GetComponent<Light>();
    }
	
    void Update()
    {
        StartCoroutine(CalcDirections());
    }

    IEnumerator CalcDirections()
    {
        Object[] lights = GameObject.FindObjectsOfType(typeof(Light));
        Vector3[] lightsDirections = new Vector3[lights.Length];
        float[] lightsInfluences = new float[lights.Length];
        // count is the index of the last stored light, so -1 means none. The arrays are sized for
        // every light in the scene, but only entries 0..count are filled.
        float maxInf = float.MinValue;
        int count = -1;
        foreach (Object o in lights)
        {
            if (o is Light)
            {
                Light l = o as Light;
                if (l.type != LightType.Point || l.enabled == false || l.shadows != LightShadows.Soft)
                {
                    continue;
                }

                var distance = Vector3.Distance(transform.position, l.transform.position);
                if (distance >= this.influenceDistance)
                {
                    continue;
                }

                count++;
                // Each direction aims 0.2 units above the light, and its influence is intensity
                // divided by distance.
                Vector3 betterLightPos = l.transform.position;
                betterLightPos.y += 0.2f;
                lightsDirections[count] = (betterLightPos - transform.position).normalized;
                lightsInfluences[count] = l.intensity/distance;
                if (lightsInfluences[count] > maxInf)
                {
                    maxInf = lightsInfluences[count];
                }
            }    
        }

        // add main light
        Vector3 mainLightDirection = -mainLight.transform.forward.normalized * (1.0f/(count+2));
        // The main light is scaled by 1/(count+2): 1 with no point lights, 1/3 with two. Each
        // point light adds its influence relative to the strongest, so influences of 2 and 1 give
        // weights of 1 and 0.5.
        for (int i = 0; i <= count; i++)
        {
            mainLightDirection += lightsDirections[i] * Mathf.Lerp(0.0f, 1.0f, lightsInfluences[i] / maxInf);
        }

        transform.rotation = Quaternion.LookRotation(mainLightDirection.normalized);
        yield return new WaitForSeconds(0.5f);
    }

}
