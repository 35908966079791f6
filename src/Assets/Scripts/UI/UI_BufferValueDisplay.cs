/*
 * Animates a two-layer bar through a child RawImage's shader. _Percent slides quickly to each new
 * value, while _BufferPercent waits and then follows more slowly, leaving a trailing segment.
 * SetValue sets both targets and Update moves them each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BufferValueDisplay : MonoBehaviour
{
    [SerializeField] private float speed = 3;
    [SerializeField] private float bufferSpeed = 1;
    [SerializeField] private float bufferUpdateWaitTime = 0.75f;

    private Material mat;

    private float percent;
    private float percentTarget;

    private float bufferPercent;
    private float bufferPercentStart;
    private float bufferPercentTarget;
    private float bufferPercentT;
    /// <summary>
    /// -1 means no buffer delay is pending; SetValue starts the wait only from that state, so
    /// repeated hits during a wait don't extend it.
    /// </summary>
    private float nextBufferUpdateTime = -1;

    private static int propPercent = Shader.PropertyToID("_Percent");
    private static int propBufferPercent = Shader.PropertyToID("_BufferPercent");

    private void Awake() {
        mat = transform.Find("image").GetComponent<RawImage>().material;
    }

    private void Start() {
        percent = percentTarget = 1;
        bufferPercentStart = bufferPercent = bufferPercentTarget = 1;

        mat.SetFloat(propPercent, percent);
        mat.SetFloat(propBufferPercent, percent);
    }

    private void Update() {
        if (percent != percentTarget) {
            // Moves speed units per second: with speed 3, a drop from 1 to 0.4 takes 0.2 s.
            percent = Mathf.MoveTowards(percent, percentTarget, speed * Time.deltaTime);
            mat.SetFloat(propPercent, percent);
        }

        if (bufferPercent != bufferPercentTarget) {
            if (nextBufferUpdateTime <= Time.time) {
                // The buffer lerp lasts as many seconds as the distance it covers: after
                // SetValue(0.6) from full, it waits 0.75 s, then takes 0.4 s.
                bufferPercentT += Time.deltaTime / Mathf.Abs(bufferPercentTarget - bufferPercentStart);
                bufferPercent = Mathf.Lerp(bufferPercentStart, bufferPercentTarget, bufferPercentT);
                bufferPercentT = Mathf.Clamp01(bufferPercentT);

                mat.SetFloat(propBufferPercent, bufferPercent);

                if (bufferPercentT == 1) {
                    print("Finish");
                    nextBufferUpdateTime = -1;
                }
            }       
        }
    }

    public void SetValue(float value) {
        if (nextBufferUpdateTime == -1)
            nextBufferUpdateTime = Time.time + bufferUpdateWaitTime;

        // The buffer restarts from wherever it currently is, so a new value mid-animation
        // continues smoothly.
        bufferPercentStart = bufferPercent;
        bufferPercentTarget = value;

        bufferPercentT = 0;
        percentTarget = value;

    }
}
