/*
 * An ejected bullet that a PlayerPooler sets up once. Init then places it at a pose, flings it in
 * a random direction with spin, and hands it back to the pool two seconds later.
 */
using UnityEngine;
using System.Collections;

public class Bullet : MonoBehaviour
{
    public BulletType bulletType;
    private PlayerPooler pool;

    private Rigidbody2D rb;
    private Transform visual;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        visual = transform.Find("visual");
    }

    /// <summary>
    /// Must run before Init, because the recycle coroutine started there calls back into this pool.
    /// </summary>
    public void Setup(PlayerPooler pool)
    {
        this.pool = pool;
    }

    // By who shoot it
    public void Init(Pose pose, int faceDir)
    {
        transform.position = pose.position;
        SetRandomVelocity(pose.rotation);
        visual.eulerAngles = new Vector3(0f, 0f, faceDir == -1 ? 180f : 0f);
        StartCoroutine(DoRecycle());
    }

    private void SetRandomVelocity(Quaternion rotation)
    {
        // The spread is plus or minus 30 degrees around the pose's x axis, and the speed is
        // between 1 and 3 units per second.
        float angle = Random.Range(-30f, 30f);
        Vector2 dir = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        dir = rotation * dir;
        dir.x *= -1; // Fix pos bug
        dir.Normalize();
        rb.velocity = dir * Random.Range(1f, 3f);
        rb.AddTorque(Random.Range(0.1f, 1.5f));
    }


    private IEnumerator DoRecycle()
    {
        yield return new WaitForSeconds(2f);
        pool.RecycleBullet(this);
    }
}
