/*
 * Trap tagged T1 that plays its idle sound one frame after starting.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class Trap1 : Trap
{
    private void Awake()
    {
        killCardType = KillCardType.T1;
    }

    IEnumerator Start()
    {
        yield return null;
        audioPlayer.Play("idle0", false);
    }
}
