/*
 * Measures game time since CreateStart, reading Time.time, so Elapsed grows only as frames
 * advance.
 */
using UnityEngine;

public class Timer
{
    private float _startTime;

    public float Elapsed
    {
        get { return Time.time - _startTime; }
    }

    public static Timer CreateStart()
    {
        return new Timer { _startTime = Time.time };
    }
}
