/*
 * Trigger zone that registers itself with the entering Player's PlayerInteractive and notifies its
 * elevator, then clears it and notifies the elevator on exit.
 */
using UnityEngine;

public class ElevatorArea : MonoBehaviour
{
    public Elevator elevator;


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        // Requires each Player-tagged collider to carry a PlayerInteractive; otherwise
        // GetComponent returns null and this call throws.
        other.GetComponent<PlayerInteractive>().SetElevatorArea(this);
        elevator.Enter();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        other.GetComponent<PlayerInteractive>().SetElevatorArea(null);
        elevator.Exit();
    }
}
