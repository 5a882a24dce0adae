/*
 * Serializable pair of float bounds that start at zero; the int constructor converts both values
 * to float.
 */
using System;

[ Serializable ]
public class MinMax
{
    public float min;
    public float max;
    
    public MinMax()
    {
        min     = 0.0f;
        max     = 0.0f;
    }
    
    public MinMax( int min, int max )
    {
        this.min    = min;
        this.max    = max;
    }
}
