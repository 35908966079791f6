/*
 * Animation event handler that plays a random homeStep footstep through WorldAudio.
 */
using UnityEngine;

public class HomeAnimationEvents : MonoBehaviour
{
    [SerializeField] private WorldAudio audio;

    private void Footsteps()
    {
        audio.PlayRand("homeStep", 3, true);
    }
}
