/*
 * Spins its object each frame about rotation, faster as speed and the ball's running speed grow.
 */
using UnityEngine;

public class RotateBG : MonoBehaviour
{
    public Vector3 rotation;
    public float speed;
    private Transform _transform;

    void Start()
    {
        _transform = transform;    
    }
    
    void Update ()
    {
        _transform.Rotate(rotation * (speed * Player_Controller.instance.running_speed) * Time.deltaTime);	
	}
}
