/*
 * Steers a character along the ground grid toward column groundWidth and picks which row (lane) to
 * travel in by scoring every row and moving to the cheapest. CheckEntry and Execute both call
 * evaluation_update, which is throttled and refreshes three per-row score arrays in a four-step
 * round robin. Execute then adds a distance penalty from the current row, rounds the totals, and
 * picks a row from the tied-lowest set or from the set it displaced. Scores persist between calls,
 * and the type0 and type2 data are decayed by integer division rather than cleared, so recent
 * opponent positions keep weight for a while.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// 引力による移動分析アビリティ
public class bhMoveAvoid2 : baseBehavior, IComparer<bhMoveAvoid2.tmpWork1>
{
    /// <summary>
    /// World-space destination: the far-edge point (column groundWidth) of a row, set in CheckEntry
    /// and replaced in Execute whenever the character is off its target row.
    /// </summary>
    Vector3 _target;
    /// <summary>
    /// _EX and _EZ hold the grid cell at the last evaluation; -10 marks "no cell yet", and Execute
    /// replaces it with the real cell when both are negative.
    /// </summary>
    int _EX = -10;
    int _EZ = -10;
    /// <summary>
    /// Three per-row arrays indexed [evaluator][row]: 0 from type0, 1 from type1, 2 from type2,
    /// each groundDepth long; higher values make a row less attractive because Execute picks the
    /// lowest total.
    /// </summary>
    int[][] _lineScore;
    int _nEIndex;
    /// <summary>
    /// Battle time of the last evaluation that actually ran; it drives the 0.3 s throttle.
    /// </summary>
    float _fETime;
	
    /// <summary>
    /// Scratch rows for type1, reused on every run; sorting reorders the objects, so an entry's
    /// position is not its row and _line carries the row index.
    /// </summary>
    tmpWork1[] _scoreTmp_kType1;
    /// <summary>
    /// Per-cell threat heat for the whole grid, row-major (index = z * groundWidth + x); it
    /// survives between type2 runs and is decayed rather than cleared.
    /// </summary>
    int[] _scoreTmp_kType2;
    int[] _lineScoreSum;
    /// <summary>
    /// _sumRandomList collects the rows tied at the lowest total; _sumRandomList2 keeps the tie set
    /// that was displaced the last time a lower total appeared.
    /// </summary>
    List<int> _sumRandomList = new List< int >();
    List<int> _sumRandomList2 = new List< int >();
    /// <summary>
    /// Row currently aimed at; -1 until Execute first adopts the character's own row.
    /// </summary>
    int _nowTargetLine = -1;
	
    /// <summary>
    /// When true, Execute chooses from _sumRandomList2 instead of the lowest-tie list; it is fixed
    /// per instance in the constructor.
    /// </summary>
    bool _bSecondSelect;
    /// <summary>
    /// The value order must match _nEIndex: 0 runs all three evaluators, 1 to 3 run one each.
    /// </summary>
    enum eEType
    {
        kTypeAll,
        kType0,
        kType1,
        kType2,
        kMax,

    }

    /// <summary>
    /// One row's type1 data: _val is the summed attackVal of counted opponents in it, _bSt whether
    /// any of them is ARCHERY or SHIELD.
    /// </summary>
    public class tmpWork1
    {
        public int _line;
        public ulong _val;
        public bool _bSt;
    }

    /// <summary>
    /// Every buffer is sized from GroundManager.groundDepth and groundWidth as read here, and all
    /// row loops rely on those lengths.
    /// </summary>
    public bhMoveAvoid2(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.MoveAvoid;
        int groundDepth = GroundManager.groundDepth;

        _lineScore = new int[3][];
        for( int i = 0; i < _lineScore.Length; i++ )
        {
            _lineScore[i] = new int[groundDepth];
        }

        _scoreTmp_kType1 = new tmpWork1[groundDepth];
        for( int i = 0; i < _scoreTmp_kType1.Length; i++ )
        {
            _scoreTmp_kType1[i] = new tmpWork1();
        }

        _lineScoreSum = new int[groundDepth];
        _scoreTmp_kType2 = new int[groundDepth * GroundManager.groundWidth ];
            
        _fETime = _battleManager.GetBattleTime();
		
		// Random.Range with int arguments excludes the upper bound, so values 191..254 (64 of 255)
		// set the flag, roughly one instance in four.
		if(Random.Range(0,255) > 190)
		{
			_bSecondSelect = true;
		}
    }

    /// <summary>
    /// Lets the class serve as the comparer for System.Array.Sort in type1; tied rows may end up in
    /// any order, which does not matter because ties share a rank.
    /// </summary>
    int IComparer<tmpWork1>.Compare(tmpWork1 x, tmpWork1 y)
    {
        // 昇順
        return x._val.CompareTo(y._val);
    }

    /// <summary>
    /// Entry is refused before the walk time, while parachuting, or when GetNearEnemy returns
    /// someone; otherwise scores are primed and, if the character is short of column groundWidth,
    /// it heads there in its current row.
    /// </summary>
    public override bool CheckEntry()
    {
        if (_battleManager.GetBattleTime() < _chara._walkTime)
        {
            return false;
        }
        if (_chara.isParachuting())
        {
            return false;
        }
        if (_chara.GetNearEnemy() != null)
        {
            return false;
        }

        evaluation_update();

        if (_chara.GroundX() < GroundManager.groundWidth)
        {
            _target = GroundManager.GetPos(GroundManager.groundWidth, _chara.GroundZ());
            _chara.SetState(eCharaState.Walk);
            return true;
        }
        return false;
    }


    public override bool Execute()
    {
        if (!_chara.IsAlive())
        {
            return true;
        }
        Vector3 myPos = _chara.cachedTransform.position;
  
        int myLine = GroundManager.GetGroundZ(myPos.z);

        // Runs on the first Execute only, so later throttle checks compare real cells.
        if (_EX < 0 && _EZ < 0)
        {
            int myGX = GroundManager.GetGroundX(myPos.x);
            _EX = myGX;
            _EZ = myLine;
        }

        evaluation_update();

        // Distance penalty is rounded down to steps of 2 rows, then multiplied by 5: from row 3,
        // rows 2 and 4 cost 0, while rows 1, 5 and 0 cost 10 (for row 0, 3 -> 2 -> 10).
        for (int i = 0; i < _lineScoreSum.Length; i++)
        {
            int distance = myLine - i;
            distance = distance < 0 ? -distance : distance;

            distance = distance / 2*2; // 評価で２違い同点に上げるためまるめる

            _lineScoreSum[i] = distance * 5;
        }

        // Each row's total is penalty plus its type0, type1 and type2 scores.
        for (int i = 0; i < _lineScore.Length; i++)
        {
            int[] line_score = _lineScore[i];
            for (int a = 0; a < line_score.Length; a++)
            {
                _lineScoreSum[a] += line_score[a];
            }
        }

        // 評価値を１０までで丸める
        for (int a = 0; a < _lineScoreSum.Length; a++)
        {
            // Totals are non-negative, so this floors them (47 -> 40); with every total a multiple
            // of 10, the >= 10 test below means simply "strictly lower".
            _lineScoreSum[a] = _lineScoreSum[a] / 10*10;
        }

        // Set only once; after that the previous choice stays unless it drops out of the candidate
        // list below.
        if (_nowTargetLine < 0)
        {
            _nowTargetLine = myLine;
        }


        _sumRandomList.Clear();
        _sumRandomList2.Clear();

        // Scan seeded with the current row's total. Example totals [20,10,10,0] with current row
        // 0: row 0 joins (list [0]), row 1 is lower (list2 = [0], list = [1]), row 2 joins
        // ([1,2]), row 3 is lower (list2 = [1,2], list = [3]). The final list always holds every
        // row tied at the overall minimum.
        int minScore = _lineScoreSum[_nowTargetLine];
        for (int i = 0; i < _lineScoreSum.Length; i++)
        {
            if (minScore - _lineScoreSum[i] >= 10)
            {
                _sumRandomList2.Clear();
                _sumRandomList2.AddRange(_sumRandomList);
                _sumRandomList.Clear();

                minScore = _lineScoreSum[i];
            }

            if (minScore - _lineScoreSum[i] == 0 && !_sumRandomList.Contains(i))
            {
                _sumRandomList.Add(i);
            }
        }


        // A row already in the chosen list keeps the current target; only when it is absent is a
        // new row drawn at random. An empty list, such as _sumRandomList2 when no lower row was
        // found, leaves the target unchanged.
        if (!_bSecondSelect)
        {
            if (!_sumRandomList.Contains(_nowTargetLine) && _sumRandomList.Count > 0)
            {
                int a = Random.Range(0, _sumRandomList.Count);
                _nowTargetLine = _sumRandomList[a];
            }
        }
        else
        {
            if (!_sumRandomList2.Contains(_nowTargetLine) && _sumRandomList2.Count > 0)
            {
                int a = Random.Range(0, _sumRandomList2.Count);
                _nowTargetLine = _sumRandomList2[a];
            }
        }

        // More than 0.02 off the target row: aim at that row's far-edge point and step sideways at
        // the current x first; the MoveTo below still runs in the same update.
        if (Mathf.Abs(myPos.z - GroundManager.GetPosZ(_nowTargetLine)) > 0.02f)
        {
            _target = GroundManager.GetPos(GroundManager.groundWidth, _nowTargetLine);
            _chara.MoveTo(new Vector3(myPos.x, 0f, _target.z), false);
        }

        // Finishes only when the MoveTo toward _target returns under 0.02.
        if (_chara.MoveTo(_target, false) < 0.02f)
        {
            return true;
        }
        return false;
    }


    // 行動判定ごとの評価の更新
    void evaluation_update()
    {
        float battleTime = _battleManager.GetBattleTime();

        Vector3 myPos = _chara.cachedTransform.position;
        int myGX = GroundManager.GetGroundX(myPos.x);
        int myLine = GroundManager.GetGroundZ(myPos.z);

        // Skipped while the cell is unchanged and less than 0.3 s have passed; either a cell
        // change or the timeout lets the update run.
        if (_EX == myGX && _EZ == myLine && (battleTime - _fETime)<0.3f)
        {
            return;
        }

        _fETime = battleTime;

        // Cycles kTypeAll, kType0, kType1, kType2, so each evaluator runs on two of every four
        // evaluations.
        switch ((eEType)_nEIndex)
        {
            case eEType.kTypeAll:
                evaluation_update_type0(_lineScore[0]);
                evaluation_update_type1(_lineScore[1]);
                evaluation_update_type2(_lineScore[2]);
                break;
            case eEType.kType0:
                evaluation_update_type0(_lineScore[0]);
                break;
            case eEType.kType1:
                evaluation_update_type1(_lineScore[1]);
                break;
            case eEType.kType2:
                evaluation_update_type2(_lineScore[2]);
                break;
        }

        _nEIndex = (_nEIndex + 1) % 4;

        _EX = myGX;
        _EZ = myLine;
    }

    // 行動分析タイプ０　特に行動しなくていい場所を推測
    void evaluation_update_type0(int[] score)
    {
        // Decays old counts by integer division (10 -> 0, 30 -> 2), so a row mostly reflects the
        // latest pass.
        for (int i = 0; i < score.Length; i++)
        {
            score[i] = score[i] / 15;
        }

        // attract
        Vector3 myPos = _chara.cachedTransform.position;
        int myGX = GroundManager.GetGroundX(myPos.x);

        // Counts opposing members only: an ENEMY counts players in its own column or higher, any
        // other type counts enemies in its own column or lower.
        eCharaType type = _chara._type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
        List<CharaBehavior> target = _battleManager.GetMemberList(type, true, true, true, true);
        for (int targetIndex = 0; targetIndex < target.Count; targetIndex++)
        {
            CharaBehavior charaBehavior = target[targetIndex];
            Vector3 targetPos = charaBehavior.cachedTransform.position;

            int targetGX = GroundManager.GetGroundX(targetPos.x);
            if (_chara._type == eCharaType.ENEMY)
            {
                if (targetGX < myGX)
                {
                    continue;
                }
            }
            else
            {
                if (targetGX > myGX)
                {
                    continue;
                }
            }

            int targetGZ = GroundManager.GetGroundZ(targetPos.z);
            if (targetGZ >= 0 && targetGZ < score.Length)
            {
                // Each counted opponent adds 10 to its row; rows out of range are ignored.
                score[targetGZ] += 10;
            }
        }
    }

    void evaluation_update_type1(int[] score)
    {
        // Earlier sorts shuffled the scratch objects, so _line is reassigned to the array position
        // here.
        for (int i = 0; i < score.Length; i++)
        {
            score[i] = 0;
            _scoreTmp_kType1[i]._line = i;
            _scoreTmp_kType1[i]._val = 0;
            _scoreTmp_kType1[i]._bSt = false;
        }

        // attack value
        Vector3 myPos = _chara.cachedTransform.position;
        int myGX = GroundManager.GetGroundX(myPos.x);
        eCharaType targetType = _chara._type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
        List<CharaBehavior> target = _battleManager.GetMemberList(targetType, true, true, true, true);
        for (int targetIndex = 0; targetIndex < target.Count; targetIndex++)
        {
            CharaBehavior charaBehavior = target[targetIndex];
            Vector3 targetPos = charaBehavior.cachedTransform.position;
            int targetGX = GroundManager.GetGroundX(targetPos.x);
            // Same column filter as type0.
            if (_chara._type == eCharaType.ENEMY)
            {
                if (targetGX < myGX)
                {
                    continue;
                }
            }
            else
            {
                if (targetGX > myGX)
                {
                    continue;
                }
            }
            int targetGZ = GroundManager.GetGroundZ(targetPos.z);
            if (targetGZ >= 0 && targetGZ < score.Length)
            {
                ulong attackVal = charaBehavior.attackVal;
                _scoreTmp_kType1[targetGZ]._val += attackVal;

                JOB_TYPE jobType = charaBehavior._param.jobType;
                if (jobType == JOB_TYPE.ARCHERY || jobType == JOB_TYPE.SHIELD)
                {
                    _scoreTmp_kType1[targetGZ]._bSt = true;
                }
            }
        }

        // Sorts ascending by _val, so the loop below walks from the largest total down.
        System.Array.Sort(_scoreTmp_kType1, this);
        int rank = _scoreTmp_kType1.Length - 1;
        ulong sum = _scoreTmp_kType1[rank]._val;

        // rank starts at Length-1 and drops by one at each new distinct total, so equal totals
        // share a rank. With 5 rows and totals [0,300,300,100,0], both 300 rows get 4 * 30 = 120,
        // the 100 row 3 * 20 = 60, and the zero rows 0.
        for (int i = _scoreTmp_kType1.Length - 1; i >= 0; i--)
        {
            int lane = _scoreTmp_kType1[i]._line;

            if (sum != _scoreTmp_kType1[i]._val)
            {
                sum = _scoreTmp_kType1[i]._val;
                rank--;
            }

            int weight = 20;

            if (rank == _scoreTmp_kType1.Length - 1)
            {
                weight = 30;
            }
            else
            {
                weight = 20;
            }
            int laneScore = rank * weight;
            // _val is unsigned, so this triggers only on a zero total, which scores nothing
            // whatever its rank.
            if (sum <= 0)
            {
                laneScore = 0;
            }

            score[lane] += laneScore;

            // Rows with an ARCHERY or SHIELD opponent also add half their score, rounded down, to
            // each neighbouring row that exists.
            if (_scoreTmp_kType1[i]._bSt)
            {
                if (lane - 1 >= 0)
                {
                    score[lane - 1] += laneScore / 2;
                }

                if (lane + 1 < score.Length)
                {
                    score[lane + 1] += laneScore / 2;
                }
            }
        }
    }
    void evaluation_update_type2(int[] score)
    {
        for (int i = 0; i < score.Length; i++)
        {
            score[i] = 0;
        }

        // Decays stored heat by integer division: cells below 20 fall to 0, and 45 becomes 2.
        for (int a = 0; a < _scoreTmp_kType2.Length; a++)
        {
            _scoreTmp_kType2[a] = _scoreTmp_kType2[a] / 20;
        }

        Vector3 myPos = _chara.cachedTransform.position;
        int myGX = GroundManager.GetGroundX(myPos.x);
        int myGZ = GroundManager.GetGroundZ(myPos.z);

        eCharaType type = _chara._type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
        List<CharaBehavior> target = _battleManager.GetMemberList(type, true, true, true, true);

        //attack射線
        int dirX = _chara._type == eCharaType.PLAYER ? 1 : -1; // 攻撃は敵か味方か

        for (int targetIndex = 0; targetIndex < target.Count; targetIndex++)
        {
            CharaBehavior charaBehavior = target[targetIndex];

            Vector3 targetPos = charaBehavior.cachedTransform.position;
            int targetGX = GroundManager.GetGroundX(targetPos.x);
            if (_chara._type == eCharaType.ENEMY)
            {
                if (targetGX < myGX)
                {
                    continue;
                }
            }
            else
            {
                if (targetGX > myGX)
                {
                    continue;
                }
            }

            int targetGZ = GroundManager.GetGroundZ(targetPos.z);

            // Single-cell marks are added only when isNear holds for this character's cell, and
            // each index is range-checked before writing.
            if (targetGZ >= 0 && targetGZ < GroundManager.groundDepth)
            {
                if (isNear(myGX, myGZ, targetGX, targetGZ))
                {
                    int index = targetGZ * GroundManager.groundWidth + targetGX;
                    _scoreTmp_kType2[index] += 5;
                }


                // WARRIOR and SHIELD mark the cell one step in dirX plus the cells above and below
                // (+10 each); HEALER marks only the dirX cell (+5); ARCHERY and WIZARD mark every
                // cell from one step in dirX to the row's end (+5), with no isNear test.
                switch (charaBehavior._param.jobType)
                {
                    case JOB_TYPE.WARRIOR:
                    case JOB_TYPE.SHIELD:

                        if (isNear(myGX, myGZ, (targetGX + dirX), targetGZ ))
                        {
                            int index = targetGZ * GroundManager.groundWidth + (targetGX + dirX);
                            if (index >= 0 && index < _scoreTmp_kType2.Length)
                            {
                                _scoreTmp_kType2[index] += 10;
                            }
                        }

                        if (isNear(myGX, myGZ, targetGX, targetGZ + 1) )
                        {
                            int index = (targetGZ + 1) * GroundManager.groundWidth + targetGX;
                            if (index >= 0 && index < _scoreTmp_kType2.Length)
                            {
                                _scoreTmp_kType2[index] += 10;
                            }
                        }


                        if (isNear(myGX, myGZ, targetGX, targetGZ - 1) )
                        {
                            int index = (targetGZ - 1) * GroundManager.groundWidth + targetGX;
                            if (index >= 0 && index < _scoreTmp_kType2.Length)
                            {
                                _scoreTmp_kType2[index] += 10;
                            }
                        }


                        break;
                    case JOB_TYPE.HEALER:


                        if (isNear(myGX, myGZ, (targetGX + dirX ), targetGZ ) )
                        {
                            int index = targetGZ * GroundManager.groundWidth + (targetGX + dirX);
                            if (index >= 0 && index < _scoreTmp_kType2.Length)
                            {
                                _scoreTmp_kType2[index] += 5;
                            }
                        }


                        break;

                    case JOB_TYPE.ARCHERY:
                    case JOB_TYPE.WIZARD:
                        {
                            int x = targetGX + dirX;
                            while (true)
                            {
                                int index = targetGZ * GroundManager.groundWidth + x;
                                if (index >= 0 && index < _scoreTmp_kType2.Length)
                                {
                                    _scoreTmp_kType2[index] += 5;
                                }

                                x += dirX;
                                if (x >= GroundManager.groundWidth ||  x < 0)
                                    break;
                            }
                        }
                        break;
                }
            }
        }

		
		
        // Each row sums heat from the own column stepping by -dirX to the edge: a PLAYER sums
        // columns myGX down to 0, any other type myGX up to groundWidth-1.
        for( int i = 0; i < score.Length; i++ )
        {
            int x = myGX;
            while (x >= 0 && x < GroundManager.groundWidth )
            {
                int index = i * GroundManager.groundWidth + x;
                if (index >= 0 && index < _scoreTmp_kType2.Length)
                {
                    score[i] += _scoreTmp_kType2[index];
                }

                x += -dirX;
            }
        }
    }
	/// <summary>
	/// True for the 3x3 block around the own cell or up to two columns away in the own row: from
	/// (4,2), both (5,3) and (6,2) are near, but (6,3) is not.
	/// </summary>
	bool isNear(int my_x,int my_z,int target_x,int target_z)
	{
		if(Mathf.Abs(target_x - my_x) <= 1 && Mathf.Abs(target_z - my_z) <= 1)
		{
			return true;
		}
		
		if(target_z == my_z && Mathf.Abs(target_x - my_x) <= 2)
		{
			return true;
		}
		
		return false;
	}
}
