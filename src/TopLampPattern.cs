/*
 * Holds a lamp pattern's length, fade time and frame delay, plus lastIndex, which the constructor
 * leaves at 0.
 */
using UnityEngine;

internal class TopLampPattern
{
    public int lastIndex;
    public int length;

    public float transitDuration;
    public float delay;

    public TopLampPattern(int _length, float _transitDuration, float _delay)
    {
        length = _length;
        transitDuration = _transitDuration;
        delay = _delay;
    }
}
