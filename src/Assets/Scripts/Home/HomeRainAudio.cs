/*
 * Sets an audio source's volume each frame from the player's horizontal offset from this object.
 * Players to the right use the y components of the bounds, and players to the left or level with
 * it use the x components. The four range edges are drawn as red vertical lines.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class HomeRainAudio : MonoBehaviour
{
    public AudioSource source;
    [SerializeField] private Vector2 maxBound;
    [SerializeField] private Vector2 minBound;

    private void Update()
    {
        UpdateVolume();
    }

    private void UpdateVolume()
    {
        // With no player, the source keeps whatever volume it last had.
        if (Engine.player == null) { return; }
        float distX = Engine.player.transform.position.x - transform.position.x;
        // Example on the right: minBound.y 2, maxBound.y 10 and distX 6 give 0.5. On the left,
        // minBound.x -2, maxBound.x -10 and distX -6 also give 0.5.
        float volume = Mathf.Clamp01(
            Mathf.InverseLerp(distX > 0 ? minBound.y : minBound.x, distX > 0 ? maxBound.y : maxBound.x, distX)
        );
        source.volume = volume;
    }

    private void OnDrawGizmos()
    {
        Vector3 p1 = transform.position + Vector3.right * minBound.x;
        Vector3 p2 = transform.position + Vector3.right * minBound.y;
        Vector3 p3 = transform.position + Vector3.right * maxBound.x;
        Vector3 p4 = transform.position + Vector3.right * maxBound.y;
        Debug.DrawLine(p1 + Vector3.up * -5, p1 + Vector3.up * 5, Color.red);
        Debug.DrawLine(p2 + Vector3.up * -5, p2 + Vector3.up * 5, Color.red);
        Debug.DrawLine(p3 + Vector3.up * -5, p3 + Vector3.up * 5, Color.red);
        Debug.DrawLine(p4 + Vector3.up * -5, p4 + Vector3.up * 5, Color.red);
    }
}
