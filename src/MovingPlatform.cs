/*
 * Moves a platform's Rigidbody through a looping list of stops on each physics step, easing toward
 * the current stop with SmoothDamp, then waiting that stop's stopTime before heading to the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    public GameObject platform;
    public List<Stop> stops;
    public int currentStopIndex;
    public float stopTimer;
    private Rigidbody rb;
    public Vector3 velocity;
    private Vector3 lastRBVelocity = Vector3.zero;

    private void Start()
    {
        rb = platform.GetComponent<Rigidbody>();
    }
    void FixedUpdate()
    {
        Stop currentStop = stops[currentStopIndex];
        if (stopTimer > 0) 
        {
            // While the timer is positive the platform holds its position.
            stopTimer -= Time.deltaTime;    
        } 
        else
        {
            rb.MovePosition(Vector3.SmoothDamp(rb.position, 
                                               currentStop.transform.position, 
                                               ref velocity, 
                                               currentStop.targetTime, 
                                               currentStop.travelSpeed, 
                                               Time.deltaTime));
        
            // Arrival counts only when the position exactly equals the stop's position; until then
            // the platform keeps easing toward it.
            if(rb.position == currentStop.transform.position)
            {
                stopTimer = currentStop.stopTime;
                // Wraps around: with three stops, index 2 advances to 0.
                currentStopIndex = (currentStopIndex + 1) % stops.Count;
            }
            lastRBVelocity = rb.velocity;
        }
    }


}

[System.Serializable]
public struct Stop
{
    public Transform transform;
    public float travelSpeed;
    public float targetTime;
    public float stopTime;
}
