/*
 * Receives animation events, which Unity calls by method name, and forwards them to
 * PlayerInteractive or plays a random combat footstep.
 */
using UnityEngine;

public class CombatAnimationEvents : MonoBehaviour 
{
	[SerializeField]
	private PlayerInteractive playerInteractive;

	[SerializeField] private WorldAudio audio;

	private void Injection()
	{
		playerInteractive.Injection();
	}

	private void CloseCombat()
	{
		playerInteractive.CloseCombat();
	}

	private void Reload0()
	{
		playerInteractive.Reload();
	}

	private void Footsteps()
	{
		audio.PlayRand("combatStep",5);
	}
}
