/*
 * Spins its object around the Z axis at a fixed rate in degrees per second.
 */
using UnityEngine;

public class SimpleRotator : MonoBehaviour
{
    [SerializeField, Range(1, 90)] private float anglePerSecond;
    [SerializeField] private bool isCCW = true;
    private void Update()
    {
        // Setting isCCW to false negates the angle, which reverses the direction of spin.
        transform.Rotate(0,0, anglePerSecond * Time.deltaTime * (isCCW ? 1 : -1));
    }
}
