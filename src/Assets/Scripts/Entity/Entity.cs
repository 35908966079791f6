/*
 * Base component giving subclasses a serialized Animator and WorldAudio reference.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
    [SerializeField] protected Animator animator;
    [SerializeField] protected WorldAudio audioPlayer;
}
