/*
 * Moves a spotlight to the mouse's world position, keeping its own depth, and toggles the light on
 * Trigger. The inspector value of turnOn sets the starting state.
 */
using UnityEngine;

public class Flashlight : MonoBehaviour
{
    public bool turnOn;
	[SerializeField]
	private Light spotLight;

	[SerializeField]
	private float moveSmoothTime = 0.1f;

	private Vector3 targetPos;

	private Vector3 velocity;

	private void Start()
	{
		spotLight.enabled = turnOn;
	}

	private void Update()
	{
		targetPos = Helper.GetWorldMousePos();
		// Keeps the original z so only x and y follow the mouse.
		targetPos.z = transform.position.z;
		transform.position = targetPos;
	}

	public void Trigger()
	{
		if(turnOn)
        {
			turnOn = false;
			spotLight.enabled = false;
        }
		else
        {
			turnOn = true;
			spotLight.enabled = true;
		}
	}
}
