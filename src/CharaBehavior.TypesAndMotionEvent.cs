/*
 * Declares the data types that CharaBehavior uses for characters on both sides: a touch-panel
 * callback delegate, a face-pattern enum, per-command movement parameters, and work structs for
 * jumping, character mutation, resurrection, afterimages and being grabbed or thrown. The class
 * also implements ICharaMotionEvent through simple accessors for its GameObject, transform, body
 * transform, weapon models and material. When a motion fires an action event, it is passed on to
 * the behavior currently running.
 */
using UnityEngine;
using System.Collections.Generic;

// ユニットの動作に関する処理をまとめたクラス
// 自機も敵もこのクラスで処理している

//! キャラクタの振舞いを担当するクラス
/*!
キャラクタの基本動作、移動、攻撃処理などを実装している
*/
public partial class CharaBehavior : MonoBehaviour ,
										ICharaMotionEvent
{
	//! コールバック用のイベントハンドラデリゲート
    public delegate void CharaBehaviorTouchPanelCallback(eTouchPanelCallbackType type, CharaBehavior targetChara, Vector3 groundPos);

	//! キャラ変化時の顔パターン
    public enum eMutateFacePtn
    {
        /// <summary>
        /// NONE is -1 so that it lies outside the valid range; MAX equals 3, the number of real
        /// patterns TYPE0 to TYPE2, and can serve as a count.
        /// </summary>
        NONE = -1,
        TYPE0 = 0,
        TYPE1 = 1,
        TYPE2 = 2,
        MAX = 3,
    }

	//! コールバックイベント種別
    public enum eTouchPanelCallbackType
    {
        /// <summary>
        /// kSkill is the only callback type, so every registered callback is tied to skill use.
        /// </summary>
        kSkill,				//!< スキル使用時に呼ばれる
    }
    // 特定の処理が終わったら何かする。とかのイベント用のコールバックデータ
    private class TouchPanelCallbackData
    {
        /// <summary>
        /// Pairs one event type with the delegate to invoke, so several callbacks can be kept and
        /// matched by type.
        /// </summary>
        public eTouchPanelCallbackType _type;				//!< どのイベントに対して実行するものか
        public CharaBehaviorTouchPanelCallback _callback;	//!< 登録されたコールバック本体
    }

    // コマンド実行用のパラメーター
    internal class cPCommandParam
    {
		//! 移動軸
        internal enum eMoveAxis
        {
            kXZ,			//!< X-Z軸で移動する
            kZ,				//!< Z軸で移動する
            kX,				//!< X軸で移動する
        }

        /// <summary>
        /// setMoveTime sets this flag to true and stores the time, while setMoveSpeed sets it to
        /// false and stores the speed. Whichever setter ran last decides which of the two values
        /// applies.
        /// </summary>
        internal bool _bMoveTimeType;									//!< 移動時に時間指定か速度指定か
        internal bool _bWaitTimeType;									//!< 待機時に時間指定か速度指定か
        internal float _fMoveParam_speed;								//!< 移動時の速度ないし時間
        internal bool _bMoveJump;										//!< 移動時にジャンプを伴うか
        internal bool _bMoveDirFix;										//!< 移動時に向きを変えるか

        internal bool _bPosHomingChara;									//!< 移動目標の座標を他のキャラから取得するか
        internal CharaBehavior _HomingChara;							//!< _bPosHomingChara が true 時の目標となるキャラ。
        internal Vector3 _endPos;										//!< 移動目標の座標。_bPosHomingChara が true 時は無視される
        internal eMoveAxis _moveAxis;									//!< 移動軸
        /// <summary>
        /// setMoveTime and setWaitTime both write this field, so a wait time set after a move time
        /// overwrites it, and the reverse is also true.
        /// </summary>
        internal float _fMoveParam_time;								//!< 移動時間ないし待機時間
        internal float _fMovePassTime;									//!< 移動・待機の経過時間
        internal Vector3 _startPos;										//!< 移動開始の座標
        internal bool _bSavePos;										//!< 位置を取得済みか
        internal Vector3 _savePos;										//!< 取得した位置
        internal Vector3 _HomingOffset;									//!< Homing対象からのずれ
        internal List<CharaBehavior> _listCharaList;					//!< Homing対象のリスト
        internal int _nHomingIndex;										//!< 次のHoming対象の番号
        internal bool _bForceFinish;									//!< Homing対象が尽きて終了するか

        //! 位置を取得する
        internal void setSavePos(Vector3 pos)
        {
            // The flag is raised together with the value, so _bSavePos tells whether _savePos has
            // been filled since initializeSkill last cleared it.
            _bSavePos = true;
            _savePos = pos;
        }

        //! 移動を時間で指定する
        internal void setMoveTime(float time)
        {
            _bMoveTimeType = true;
            _fMoveParam_time = time;
        }

        //! 移動を速度で指定する
        internal void setMoveSpeed(float speed)
        {
            _bMoveTimeType = false;
            _fMoveParam_speed = speed;
        }

        //! 待機を時間で指定する
        internal void setWaitTime(float time)
        {
            _bWaitTimeType = true;
            _fMoveParam_time = time;
        }

        //! パラメータを初期化する
        internal void initialize()
        {
            // Only the per-command fields are reset here. The saved position and homing list are
            // left as they are so they survive from one command to the next within a skill;
            // initializeSkill clears those. Neither method touches _startPos or _HomingOffset.
            _bMoveTimeType = false;
            _bWaitTimeType = false;
            _fMoveParam_speed = 0;
            _moveAxis = eMoveAxis.kXZ;
            _bPosHomingChara = false;
            _HomingChara = null;
            _endPos = Vector3.zero;
            _bMoveJump = false;
            // Unlike the other flags, this one defaults to true.
            _bMoveDirFix = true;
            _fMoveParam_time = 0;
            _fMovePassTime = 0;
        }

        //! スキル開始時に、コマンドをまたいで使う取得位置とHoming対象を初期化する
        internal void initializeSkill()
        {
            _bSavePos = false;
            _savePos = Vector3.zero;
            // Setting the list to null with index 0 makes a skill start with no homing targets.
            _listCharaList = null;
            _nHomingIndex = 0;
            _bForceFinish = false;
        }
    }

	// ジャンプ処理に使用するパラメータ
    struct sJumpWork
    {
        public bool _bJump;					//!< ジャンプするか否か
        public bool _bSetjumpTarget;		//!< ジャンプのターゲットが設定されているか否か

        public float _fJumpAllTime;			//!< ジャンプ移動にかける時間
        public float _fJumpPassTime;		//!< ジャンプ移動の経過時間
        public float _fJumpMaxHeight;		//!< ジャンプで上昇する最大の高さ
        public float _fJumpRate;			//!< ジャンプ移動の進行割合

        public Vector3 _posJumpStart;		//!< ジャンプ移動の開始座標
        public Vector3 _posJumpTarget;		//!< ジャンプ移動の到達目標座標
        public CharaBehavior _targetChara;	//!< ジャンプの到達目標キャラ

        public float _nNoDamage;			// 攻撃を受けないモード。ジャンプ中の着地衝突による失敗をなくすために使う。
    };

	// キャラ変化処理に使用するパラメータ
    struct sMutateWork
    {
        public bool _bMutate;					//!< キャラ変化を実行中か否か

        public bool _bCharaChange;				//!< 味方がキャラ変化するか否か

        public int _nCount;						//!< キャラ変化の回数カウンタ
        public CharaBehavior _playerCharaBehavior;				//!< 生成されたキャラ

        public float _fMutateAllTime;			//!< キャラ変化にかける時間
        public float _fMutatePassTime;			//!< キャラ変化の経過時間
        public float _fMutateRate;				//!< キャラ変化の進行割合

        public float _fAttack;					//!< 変化後の攻撃力
        public float _fMove;					//!< 変化後の移動速度
        public float _fGuard;					//!< 変化後の防御力
        public float _fHP;						//!< 変化後の体力

        public skillParameter _autoSkill;		//!< 変化後の自動スキル

        public GameObject _OrgWeapon1;			//!< 武器1を変化前のキャラに戻す場合
        public GameObject _OrgWeapon2;			//!< 武器2を変化前のキャラに戻す場合

        public BattleParam _OrgBattleParam;			//!< 変化前のバトルパラメータ
    };

	// キャラ復活処理に使用するパラメータ
    struct sResurrectWork				
    {
        public bool _bResurrect;				//!< キャラ復活を実行中か否か
        public float _fHP;						//!< 復活後の体力
    }

	// 残像処理に使用するパラメータ
    struct sShadowImageWork
    {
        internal bool _bShadowImage;

        internal float _fTimeCount;
        internal float _fTime;
        internal float _fDispTime;
    }

	// キャラ持ち上げ処理に使用するパラメータ
    struct sThrownWork
    {
        internal enum eThrowState
        {
            kGrasped,						//!< 持ち上げられた状態
            kThrown,						//!< 投げられた直後の状態
        }

        internal bool _bThrown;				//!< 持ち上げ処理を実行中か否か
        internal eThrowState _kState;		//!< 持ち上げられた or 投げられた状態か否か

        internal Transform _parentTransform;//!< 親キャラの(持ち上げられた場合の)位置を示すトランスフォーム
        internal CharaBehavior _parentBehavior;	//!< 親キャラの振舞いクラス

        /// <summary>
        /// The start point, elapsed time and total time together describe the flight after the
        /// throw.
        /// </summary>
        internal Vector3 _thrownStart;		//!< 投げられた際の開始座標
        internal float _thrownPassTime;		//!< 投げられた際の経過時間
        internal float _thrownAllTime;		//!< 投げられた際の移動にかかる時間
    }

	internal CharaMotionEvent charaMotionEvent;			//!< モーションイベント
	internal CharaMaterial charaMat;					//!< キャラのマテリアル
	internal Transform BodyTransform;					//!< 体のトランスフォーム
	/// <summary>
	/// Both weapon models are created when the field is initialized, so WeaponModelCtrl1 and
	/// WeaponModelCtrl2 return an instance from the start.
	/// </summary>
	internal CharaWeaponModel _weaponModelCtrl1 = new CharaWeaponModel();	//!< 武器1のモデル
	internal CharaWeaponModel _weaponModelCtrl2 = new CharaWeaponModel();	//!< 武器2のモデル
	/// <summary>
	/// Holds the behavior that is running; ExecActionEvent forwards to it.
	/// </summary>
	private baseBehavior _behavior;						//!< 実行中の振舞い

	//! モーションイベントを設定する
	public void setCharaMotionEvent(CharaMotionEvent v)
	{
		charaMotionEvent = v;
	}

	//! 登録されているスキルの種類
	public SKILL_TYPE getSkillType()
	{
		// Reads the active skill ID stored in _param.
		return _param.atvSkillID;
	}

	public GameObject getGameObject()
	{
		// Returns Unity's own gameObject, so callers that only have the interface can still reach
		// the object.
		return gameObject;
	}

	public Transform getTransform()
	{
		return transform;
	}

	//! モーションのアクションイベントを実行中の振舞いに渡す
	public void ExecActionEvent()
	{
		// When no behavior is running, the action event is dropped without effect.
		if (_behavior != null)
		{
			_behavior.ExecActionEvent();
		}
	}

	public Transform getBodyTransform()
	{
		// BodyTransform has no initializer, so this returns null until it is assigned.
		return BodyTransform;
	}

	public CharaWeaponModel WeaponModelCtrl1
	{
		get { return _weaponModelCtrl1; }
	}

	public CharaWeaponModel WeaponModelCtrl2
	{
		get { return _weaponModelCtrl2; }
	}

	public CharaMaterial getCharaMaterial()
	{
		// charaMat has no initializer either and stays null until it is set.
		return charaMat;
	}
}
