/*
 * Moves the object's transform in a straight line from where it stands to a goal over a set time.
 * The speed is either constant (setGoal) or changes linearly from a start speed to an end speed
 * (setGoal_). Each Update while in kMove adds the frame time, turns it into a fraction of the
 * path, places the transform on the line, and snaps to the goal once the fraction reaches 1,
 * returning to kWait. It also turns the character by its horizontal movement through the behaviour
 * given to Initialize, so Initialize must run before a move is updated.
 */
using UnityEngine;

public class RaceMoveCtrl : MonoBehaviour
{

    public enum eMoveMode
    {
        kWait,
        kMove,
    }

    private RaceCharaBehavior _CharaBehavior;
    private GameObject _myGameObject;
    private Transform _transform;
    private eMoveMode _nowMode;
    private Vector3 _startPos;
    private Vector3 _endPos;
    private float _moveTime;
    private float _invMoveTime;
    private float _movePassTime;
    private Vector3 _prePos;
    private Vector3 _vecFrame;
    private float _sp;               //開始速度
    private float _ep;               //終了速度
    private float _len;              //移動距離
    /// <summary>
    /// True after setGoal_, which selects the speed-ramp branch in Update; setGoal clears it for
    /// plain time-based interpolation.
    /// </summary>
    private bool _CFlag;             //開始速度、終了速度が適正かどうか
    private float _nowSpeed;         //現在の速さ
    private bool _bReverseDirection; //向きをかえすか
    /// <summary>
    /// Seconds spent moving while ReverseDirection is true; it is reset to 0 only when the flag is
    /// set to true.
    /// </summary>
    private float _fReverseDirectionTime;

    public GameObject cachedGameObject { get { return _myGameObject; } }
    public Transform cachedTransform { get { return _transform; } }
    public eMoveMode NowMode { get { return _nowMode; } }
    public float NowSpeed { get { return _nowSpeed; } }
    public bool ReverseDirection
    {
        get { return _bReverseDirection; }
        set
        {
            _bReverseDirection = value;
            if (_bReverseDirection)
            {
                _fReverseDirectionTime = 0.0f;
            }
        }
    }

    public float ReverseDirectionTime
    {
        get { return _fReverseDirectionTime; }
    }

    //---------------------------------------------------------------------------
    // RaceMoveCtrl の初期化．
    //---------------------------------------------------------------------------
    public void Initialize(RaceCharaBehavior chara)
    {
        _CharaBehavior = chara;
    }

    //---------------------------------------------------------------------------
    //移動目標を設定
    //---------------------------------------------------------------------------
    public void setGoal(ref Vector3 pos, float t)
    {
        _moveTime = t;
        // A duration at or below Mathf.Epsilon makes progress advance at 1 per second, so the move
        // then takes one second.
        if (t > Mathf.Epsilon)
        {
            _invMoveTime = 1.0f / t;
        }
        else
        {
            _invMoveTime = 1.0f;      //わりきれない
        }
        _movePassTime = 0.0f;


        _nowMode = eMoveMode.kMove;
        _startPos = cachedTransform.position;
        _endPos = pos;
        _CFlag = false;

        Vector3 offset = pos - _startPos;
        float len = offset.magnitude;
        // Reported constant speed is distance over duration, e.g. 10 units in 2 s gives 5.
        _nowSpeed = len * _invMoveTime;
    }

    public void setGoal_(ref Vector3 pos, float t, float sp)
    {
        _moveTime = t;
        if (t > Mathf.Epsilon)
        {
            _invMoveTime = 1.0f / t;
        }
        else
        {
            _invMoveTime = 1.0f;      //わりきれない
        }
        _movePassTime = 0.0f;

        _startPos = cachedTransform.position;
        _endPos = pos;

        Vector3 offset = pos - _startPos;
        float len = offset.magnitude;
        // Picks ep so that the average speed (sp+ep)/2 times t covers len. If slowing to 0 would
        // still overshoot (sp*t/2 > len), sp is lowered to 2*len/t and ep becomes 0. E.g. len 10,
        // t 2, sp 4 gives ep 6; len 2, t 2, sp 4 gives sp 2, ep 0.
        float len_ = _moveTime * sp * 0.5f;
        if (len_ > len)
        {
            sp = 2.0f * len / _moveTime;
            _ep = 0.0f;
            _sp = sp;
        }
        else
        {
            float ep = (2.0f * len / _moveTime) - sp;
            _ep = ep;
            _sp = sp;
        }
        _len = len;
        _nowSpeed = _sp;
        _nowMode = eMoveMode.kMove;
        _CFlag = true;
    }


    public void Awake()
    {
        _transform = transform;
        _myGameObject = gameObject;

        _nowMode = eMoveMode.kWait;
    }

    public void Update()
    {
        if (_nowMode == eMoveMode.kMove)
        {
            float deltaTime = Time.deltaTime;
            _movePassTime += deltaTime;
            if (ReverseDirection)
            {
                _fReverseDirectionTime += deltaTime;
            }
            float t = 0.0f;
            if (!_CFlag)
            {
                t = _movePassTime * _invMoveTime;
            }
            else
            {
                // Fraction of the duration elapsed; at 1 or more the move ends at the end speed.
                float jt = _movePassTime * _invMoveTime;
                if (jt >= 1.0f)
                {
                    t = 1.0f;
                    _nowSpeed = _ep;
                }
                else if (Mathf.Epsilon < _len)
                {
                    // The current speed moves from sp toward ep by jt, and the distance so far is
                    // the trapezoid area passTime*(sp+s)/2. E.g. sp 4, ep 6, t 2, len 10 at 1 s
                    // gives s 5, dist 4.5, t 0.45.
                    float s = _sp + (_ep - _sp) * jt;
                    float dist = _movePassTime * (_sp + s) * 0.5f;
                    t = dist / _len;
                    _nowSpeed = s;
                }
                else
                {
                    // A zero-length path uses the time fraction instead, avoiding division by
                    // _len.
                    t = _movePassTime * _invMoveTime;
                }
            }

            if (t >= 1.0f)
            {
                cachedTransform.position = _endPos;
                this._nowMode = eMoveMode.kWait;
            }
            else
            {
                Vector3 pos = _startPos + (_endPos - _startPos) * t;
                cachedTransform.position = pos;
            }
            // Moving toward smaller x faces PLAYER; any other movement, including none along x,
            // faces ENEMY. ReverseDirection swaps the two.
            Vector3 tpos = cachedTransform.position;
            eCharaType type = eCharaType.ENEMY;
            if (tpos.x < _prePos.x) type = eCharaType.PLAYER;
            if (ReverseDirection)
            {
                if (type == eCharaType.ENEMY) { type = eCharaType.PLAYER; }
                else { type = eCharaType.ENEMY; }
            }
            _CharaBehavior.charaMat.SetDirection(type);
            _vecFrame = tpos - _prePos;

        }
        // Recorded every frame, even in kWait, so the first moving frame measures from where the
        // object stood; _vecFrame keeps the last moving step while waiting.
        _prePos = cachedTransform.position;
    }

    public Vector3 getVecFrame()
    {
        return _vecFrame;
    }
}
