/*
 * Pre-creates inactive bullets and tracers under one holder object, then hands them out and takes
 * them back through queues, so firing reuses instances instead of creating new ones. Awake makes
 * the holder and Start fills the pools. The Get methods dequeue and activate an instance; the
 * Recycle methods deactivate it and enqueue it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerPooler : MonoBehaviour
{
    /// <summary>
    /// Count for each bullet pool: Start makes this many rifle bullets and as many pistol bullets,
    /// so 30 gives 60 instances.
    /// </summary>
    [SerializeField, Range(1, 70)] private int bulletPoolerAmount;
    [SerializeField, Range(1, 30)] private int bulletTracerAmount;
    [SerializeField] private Bullet bulletRiflePrefab;
    [SerializeField] private Bullet bulletPistolPrefab;
    [SerializeField] private BulletTracer bulletTracerPrefab;
    Transform bulletsHolder;
    Queue<Bullet> rifleBulletPool = new Queue<Bullet>();
    Queue<Bullet> pistolBulletPool = new Queue<Bullet>();
    Queue<BulletTracer> bulletTracerPool = new Queue<BulletTracer>();

    private void Awake()
    {
        bulletsHolder = new GameObject("Bullets Holder").transform;
    }

    private void Start()
    {
        for (int i = 0; i < bulletPoolerAmount; i++)
        {
            var rifleBullet = Instantiate(bulletRiflePrefab, bulletsHolder);
            // Each instance receives this pooler before it is parked inactive.
            rifleBullet.Setup(this);
            rifleBullet.gameObject.SetActive(false);
            rifleBulletPool.Enqueue(rifleBullet);

            var pistolBullet = Instantiate(bulletPistolPrefab, bulletsHolder);
            pistolBullet.Setup(this);
            pistolBullet.gameObject.SetActive(false);
            pistolBulletPool.Enqueue(pistolBullet);
        }

        for (int i = 0; i < bulletTracerAmount; i++)
        {
            var tracer = Instantiate(bulletTracerPrefab, bulletsHolder);
            tracer.Setup(this);
            tracer.gameObject.SetActive(false);
            bulletTracerPool.Enqueue(tracer);
        }
    }

    public Bullet GetBullet(BulletType bulletType)
    {
        Bullet bullet = null;
        // Pistol and MP rounds share one pool, and MG and rifle rounds share the other.
        if (bulletType == BulletType.ForPistol || bulletType == BulletType.ForMp)
        {
            // Queue.Dequeue throws on an empty queue, so at most bulletPoolerAmount bullets from
            // one pool can be out at once.
            bullet = pistolBulletPool.Dequeue();
        }
        else if (bulletType == BulletType.ForMg || bulletType == BulletType.ForRRifle)
        {
            bullet = rifleBulletPool.Dequeue();
        }

        if (bullet == null)
        {
            Debug.LogError("can't get bullet with type of : " + bulletType.ToString());
        }
        bullet.gameObject.SetActive(true);
        return bullet;
    }

    public void RecycleBullet(Bullet bullet)
    {
        print("Recycle bulllet");
        bullet.gameObject.SetActive(false);
        var bulletType = bullet.bulletType;
        // Must route by the same type groups as GetBullet, so that each bullet returns to the pool
        // it came from. A type outside both groups is deactivated but placed in neither queue.
        if (bulletType == BulletType.ForPistol || bulletType == BulletType.ForMp)
        {
            pistolBulletPool.Enqueue(bullet);
        }
        else if (bulletType == BulletType.ForMg || bulletType == BulletType.ForRRifle)
        {
            rifleBulletPool.Enqueue(bullet);
        }
    }

    public BulletTracer GetBulletTracer()
    {
        // The same limit applies here: taking out more than bulletTracerAmount tracers at once
        // makes Dequeue throw.
        var tracer = bulletTracerPool.Dequeue();
        tracer.gameObject.SetActive(true);
        return tracer;
    }

    public void RecycleBulletTracer(BulletTracer tracer)
    {
        tracer.gameObject.SetActive(false);
        bulletTracerPool.Enqueue(tracer);
    }

}
