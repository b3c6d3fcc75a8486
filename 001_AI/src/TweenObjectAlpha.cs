/*
 * Fades the alpha of every material under this object in small timed steps, optionally fading in
 * when it starts and fading out before it destroys itself. Start collects the materials and runs
 * the fade-in; once that loop ends it starts TweenAndDestroy, which waits a random lifetime,
 * fades, and destroys the object. Both fades can also copy the current alpha into _GlowStrength
 * while alpha lies between a start and a stop threshold, tracked by the shared changeGlowStrength
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class TweenObjectAlpha : MonoBehaviour {
    public bool onStart;
    public bool onDestroy;
    public bool onUpdate;

    public bool changeGlowStrengthOnDestroy;
    public bool changeGlowStrengthOnStart;

    public float onStartAlphaStartValue;
    public float onStartAlphaEndValue;
    public float onStartAlphaSpeed;

    public float onUpdateAlphaStartValue;
    public float onUpdateAlphaEndValue;
    public float onUpdateAlphaSpeed;

    public float onDestroyAlphaStartValue;
    public float onDestroyAlphaEndValue;
    public float onDestroyAlphaSpeed;

    public float startChangeGlowWhenAlphaIsNearOnStart;
    public float startChangeGlowWhenAlphaIsNearOnDestroy;

    public float stopChangeGlowWhenAlphaIsNearOnStart;
    public float stopChangeGlowWhenAlphaIsNearOnDestroy;

    public float minLiveTime;
    public float maxLiveTime;

    List<Material> materials;
    bool changeGlowStrength;

    public IEnumerator Start() {
        // Renderer.material gives each renderer its own material instance, so the fades do not
        // change shared material assets.
        materials = transform.GetComponentsInChildren<Renderer>().Select(r => r.material).ToList();
        if(onStart) {
            changeGlowStrength = false;
            float saStart = onStartAlphaStartValue;
            materials.ForEach(m => {
                m.color = new Color(m.color.r, m.color.g, m.color.b, onStartAlphaStartValue);
            });
            do {
                // Each step waits at least 0.01 s and at least one frame, so the fade's real speed
                // depends on frame rate.
                yield return new WaitForSeconds(0.01f);
                saStart += onStartAlphaSpeed;
                materials.ForEach(m => {
                    m.color = new Color(m.color.r, m.color.g, m.color.b, saStart);
                });
                if(changeGlowStrengthOnStart) {
                    // Glow begins when alpha comes within two steps of the start threshold and
                    // stops within two steps of the stop threshold; with speed 0.05 and threshold
                    // 0.5 it begins once alpha is within 0.1 of 0.5.
                    if(!changeGlowStrength && Mathf.Abs(saStart - startChangeGlowWhenAlphaIsNearOnStart) < Mathf.Abs(onStartAlphaSpeed * 2)) {
                        changeGlowStrength = true;
                    }
                    if(changeGlowStrength && Mathf.Abs(saStart - stopChangeGlowWhenAlphaIsNearOnStart) < Mathf.Abs(onStartAlphaSpeed * 2)) {
                        changeGlowStrength = false;
                    }
                    if(changeGlowStrength) {
                        materials.ForEach(m => {
                            m.SetFloat("_GlowStrength", saStart);
                        });
                    }
                }
            } while(Mathf.Abs(saStart - onStartAlphaEndValue) > Mathf.Abs(onStartAlphaSpeed * 2));
        }
        if(onDestroy) {
            changeGlowStrength = false;
            // Runs only after the fade-in loop above has finished; the lifetime delay is drawn
            // between minLiveTime and maxLiveTime.
            StartCoroutine(TweenAndDestroy(Random.Range(minLiveTime, maxLiveTime)));
        }
    }

    void Update() {
    }

    /// <summary>
    /// Needs materials to have been filled by Start before it is called.
    /// </summary>
    public IEnumerator TweenAndDestroy(float delay) {
        yield return new WaitForSeconds(delay);

        float saDestroy = onDestroyAlphaStartValue;
        materials.ForEach(m => {
            m.color = new Color(m.color.r, m.color.g, m.color.b, onDestroyAlphaStartValue);
        });
        do {
            yield return new WaitForSeconds(0.01f);
            saDestroy += onDestroyAlphaSpeed;
            materials.ForEach(m => {
                m.color = new Color(m.color.r, m.color.g, m.color.b, saDestroy);
            });
            if(changeGlowStrengthOnDestroy) {
                if(!changeGlowStrength && Mathf.Abs(saDestroy - startChangeGlowWhenAlphaIsNearOnDestroy) < Mathf.Abs(onDestroyAlphaSpeed * 2)) {
                    changeGlowStrength = true;
                }
                if(changeGlowStrength && Mathf.Abs(saDestroy - stopChangeGlowWhenAlphaIsNearOnDestroy) < Mathf.Abs(onDestroyAlphaSpeed * 2)) {
                    changeGlowStrength = false;
                }
                if(changeGlowStrength) {
                    materials.ForEach(m => {
                        m.SetFloat("_GlowStrength", saDestroy);
                    });
                }
            }
        } while(Mathf.Abs(saDestroy - onDestroyAlphaEndValue) > Mathf.Abs(onDestroyAlphaSpeed * 2));
        // Removes the whole GameObject once the fade-out reaches its end value.
        Destroy(gameObject);
    }
}
