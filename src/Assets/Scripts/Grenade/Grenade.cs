/*
 * Moves a projectile each frame under constant gravity, starting from the velocity given to Setup.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
    private Vector3 velocity;
    private float gravity;
    public void Setup(Vector3 velocity, float gravity) {
        this.velocity = velocity;
        this.gravity  = gravity;
    }

    private void Update() {
        // Move
        velocity.y += gravity * Time.deltaTime;
        
        // Only x and y are kept, and Translate moves in the object's local space.
        Vector2 delta = velocity * Time.deltaTime;
        transform.Translate(delta);
    }
}
