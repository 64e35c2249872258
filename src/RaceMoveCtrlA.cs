/*
 * Holds a position, move time, speed and start flag for a race task; Initialize resets time and
 * speed to -1 and clears the flag.
 */
using UnityEngine;

public class RaceMoveCtrlA
{
	private RaceTask _Task;

    public Vector3 _pos;
    public float _moveTime;
    public float _sp;
    public bool _bStart;


    public RaceMoveCtrlA(RaceTask t)
    {
		_Task = t;
		Initialize();
    }

    public void Initialize()
    {
        _moveTime = -1.0f;
        _sp = -1.0f;
        _bStart = false;
    }


}
