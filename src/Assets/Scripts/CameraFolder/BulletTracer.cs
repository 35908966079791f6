/*
 * Moves a pooled tracer along a straight line from start to end, then hands it back to the pooler.
 */
using UnityEngine;

public class BulletTracer : MonoBehaviour {
    private PlayerPooler pooler;
    public float speed;
    float t;

    private Vector3 start, end, dir;
    /// <summary>
    /// Must run before the tracer finishes, since the last frame recycles through this pooler.
    /// </summary>
    public void Setup(PlayerPooler pooler) {
        this.pooler = pooler;
    }
    
    public void Init(Vector3 start, Vector3 end, float speed) {
        transform.position = start;
        this.start = start;
        this.end = end;
        this.speed = speed;
        t = 0;
    }

    private void Update() {
        // Speed is the fraction of the path covered per second, so speed 4 finishes in 0.25 s at
        // any length.
        t += Time.deltaTime * speed;
        t = Mathf.Clamp01(t);
        transform.position = Vector3.Lerp(start, end, t);

        // Clamping makes t reach exactly 1.
        if (t == 1) {
            pooler.RecycleBulletTracer(this);
        }
    }
}
