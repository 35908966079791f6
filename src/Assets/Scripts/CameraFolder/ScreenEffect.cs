/*
 * Applies a full-screen shader for brief hit and heal flashes. DoPlayerHit and DoPlayerHeal start
 * a pulse. Update advances each pulse's progress from 0 to 1 over its duration and maps it through
 * sin(pi * p), so each factor rises to 1 and falls back to 0. OnRenderImage passes both factors to
 * the material and blits the frame through it.
 */
using UnityEngine;

public class ScreenEffect : MonoBehaviour
{
    static int shpropHitFactor = Shader.PropertyToID("hitFactor");
    static int shpropHealFactor = Shader.PropertyToID("healFactor");

    private float healPercent, hitPercent;
    private float healFactor, hitFactor;
    public float hitTime   = .1f;
    public float healTime = .25f;

    private bool doHeal, doHit;
    
    public Shader screenShader;
    private Material screenMat;

    private void Awake() {
        screenMat = new Material(screenShader);
    }

    private void Update() {
        if (doHit) {
            // Example: with hitTime 0.1, after 0.05 s progress is 0.5 and the factor peaks at 1.
            hitPercent += Time.deltaTime / hitTime;
            hitPercent = Mathf.Clamp01(hitPercent);
            hitFactor = Mathf.Sin(hitPercent * Mathf.PI);
            // Clamping makes progress land on exactly 1, so the flag clears and the factor ends at
            // sin(pi), about 0.
            if (hitPercent == 1) {
                doHit = false;
            }
        }

        if (doHeal) {
            healPercent += Time.deltaTime / healTime;
            healPercent = Mathf.Clamp01(healPercent);
            healFactor = Mathf.Sin(healPercent * Mathf.PI);
            if (healPercent == 1) {
                doHeal = false;
            }
        }
    }

    public void DoPlayerHit() {
        // Calling again mid-pulse restarts the pulse from zero.
        doHit      = true;
        hitPercent = 0;
        hitFactor  = 0;
    }

    public void DoPlayerHeal() {
        doHeal = true;

        healPercent = healFactor = 0;
    }

    private void OnRenderImage(RenderTexture src, RenderTexture target) {
        screenMat.SetFloat(shpropHitFactor, hitFactor);
        screenMat.SetFloat(shpropHealFactor, healFactor);
        Graphics.Blit(src, target, screenMat);
    }
}
