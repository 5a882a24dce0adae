/*
 * Turns the object in fixed 30-degree steps around its local forward axis, one step each time
 * rotationPeriod seconds have passed.
 */
using UnityEngine;

public class LoadingRotation : MonoBehaviour
{
    private             float       _timeToNextRotaion;
    public              float       rotationPeriod    = 0.1f;
    private     const   int         _SEGMENTS_COUNT    = 12;

    void Start()
    {
        _timeToNextRotaion   = 0f;
    }

    void Update()
    {
        _timeToNextRotaion  += Time.deltaTime;
 
        if ( _timeToNextRotaion > rotationPeriod )
        {
            // 360 / 12 is 30 in integer division; it is negated and converted to radians for
            // RotateAroundLocal.
            transform.RotateAroundLocal( Vector3.forward, -( 360 / _SEGMENTS_COUNT ) * Mathf.Deg2Rad );
            // Subtracting the period keeps the leftover time for the next step.
            _timeToNextRotaion -= rotationPeriod;
        }
    }
}
