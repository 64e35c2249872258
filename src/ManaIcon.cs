/*
 * Displays a mana icon made of one or more element sprites and drives it through a per-frame state
 * machine that Update dispatches on. The icon can rest with a pulse synced to the mana gauge, move
 * to a gauge slot, do a scale bounce, or vanish in several ways. A companion effect object is
 * created in Initialize and is repositioned whenever the icon moves. Initialize must run before
 * MoveTo, SetPosition, SetActiveEffect or any erase call, because those use that effect object.
 * Static helpers treat ELEMENT_TYPE_FLAG as a bitmask in which bit n stands for ELEMENT_TYPE n.
 */
using System.Collections.Generic;

using UnityEngine;

public class ManaIcon : MonoBehaviour
{
	/// <summary>
	/// Modes that Update dispatches on. MoveLinear and Scale return to Standby, and MoveAnimation
	/// goes on to Scale. Disappear, Disappear2, Fall and MoveToChara all end by calling
	/// DestroyIcon.
	/// </summary>
	private enum eMode {
		Standby,
		MoveLinear,
		MoveAnimation,
		Scale,
		Disappear,
		Disappear2,
		Fall,
		MoveToChara,
	}

	/// <summary>
	/// Indexed by the ELEMENT_TYPE value taken from a flag bit; chageManaType shows the last entry
	/// when a flag yields no element.
	/// </summary>
	private static readonly string[] _manaTexName = new string[]{
		"btl_gui_jem_blue_03",
		"btl_gui_jem_green_03",
		"btl_gui_jem_purple_03",
		"btl_gui_jem_red_03",
		"btl_gui_jem_yellow_03",
		"btl_gui_jem_scrap_01",
		"btl_gui_jem_s_empty",
	};

	// state
	//-----------------------
	public UIAtlas _baseAtlas;
	/// <summary>
	/// Template cloned into a separate material for each extra sprite slot, so shader parameters
	/// set on one sprite do not reach the others.
	/// </summary>
	public Material _baseMaterial;
	/// <summary>
	/// Holds the main UISprite, which shows the first element of the flag.
	/// </summary>
	public GameObject _objIcon;
	//-----------------------
	private Transform	_myTrans;
	private GameObject	_myGameObject;
	/// <summary>
	/// Effect instance created in Initialize; its local position and scale are copied from the icon
	/// in every moving mode.
	/// </summary>
	private Transform	_activeEffect;
	private UITweener	_activeTweener;
	private UISprite 	_sprite;
	private eMode	 	_iconMode;
	private Vector3		_startPos;
	private Vector3		_currentPos;
	private Vector3		_targetPos;
	/// <summary>
	/// Velocity per second for the linear move: twice the start-to-target vector, so the trip
	/// nominally takes 0.5 s.
	/// </summary>
	private Vector2		_moveSpeed;
	/// <summary>
	/// Delay before a move begins; Update counts it down before calling the move step.
	/// </summary>
	private float		_moveWaitTime;
	private float		_moveTime;
	private float		_moveTimeMax;
	/// <summary>
	/// Sideways offset perpendicular to the travel direction, 10% of its length. It is weighted by
	/// a sine curve so the animated path bows.
	/// </summary>
	private Vector3		_moveRandom;
	/// <summary>
	/// Cleared once the animated move finishes, so later MoveTo calls use the linear move.
	/// </summary>
	private bool		_animFlag;					//最初の移動アニメを行ったか
	/// <summary>
	/// Set by MoveTo for animated moves so the sound plays once, on the first animated frame.
	/// </summary>
	private bool		_reqSound;
	private bool		_showActiveEffect;

	/// <summary>
	/// Set by MoveTo; stays -1 until a slot is assigned.
	/// </summary>
	private int			_gageIndex;					// ゲージ位置
	/// <summary>
	/// UpdateMoveToChara stops re-tracking once Target reads null and keeps the last target
	/// position.
	/// </summary>
	private WeakReferenceGeneric<CharaBehavior>	_targetChara;

	private bool		_showManaAnimEffect;
	/// <summary>
	/// Stopping is deferred: the flags are cleared on the next Standby update.
	/// </summary>
	private bool		_showManaAnimEffect_endreq;
	/// <summary>
	/// Entry-pop countdown, reset to _ManaAnimEffectFirstMax by startManaAnimEffect.
	/// </summary>
	private float		_ManaAnimEffectFirst = -1f;
	private const float	_ManaAnimEffectFirstMax = 0.4f;	// [s]
	private	ELEMENT_TYPE_FLAG
						_ManasFlag;
	/// <summary>
	/// Number of valid elements found by chageManaType, including any past the sixth that are not
	/// drawn.
	/// </summary>
	private	int			_ManasNum;					// マナ数
	/// <summary>
	/// _Manas[i] draws element i+1 of the flag. chageManaType touches indices 0 to 4, so at least
	/// five are needed.
	/// </summary>
	public  UISprite[]	_Manas;
	/// <summary>
	/// Per-slot clones, created lazily on first use and reused after that.
	/// </summary>
	private UIAtlas[]	_localMyAtlas;
	private Material[]	_localMyMaterial;

	// vanish
	//-----------------------
	private float		_eraseTime;
	private float 		_eraseTimeMax;
	private Vector3		_eraseStartPos;
	// fall
	//-----------------------
	private float		_fallDir;
	/// <summary>
	/// Speed factor for the fall; it scales both the horizontal drift and the quadratic drop.
	/// </summary>
	private float		_fallSpeed;

	
	///////////////////////////////////////
	/// Manaの種類数を返す
	///////////////////////////////////////
	public int getManaFlagNum() {
		return _ManasNum;
	}
	
	///////////////////////////////////////
	/// オブジェクトの参照を返す
	///////////////////////////////////////
	public GameObject cachedGameObject
	{
		get
		{
			return _myGameObject;
		}
	}
	
	///////////////////////////////////////
	/// トランスフォームの参照を返す
	///////////////////////////////////////
	public Transform cachedTransform
	{
		get
		{
			return _myTrans;
		}
	}
	
	///////////////////////////////////////
	/// start
	///////////////////////////////////////
	private void Awake()
	{
		_myTrans		= transform;
		_myGameObject	= gameObject;
		
		// Sized to match _Manas; the entries stay null until chageManaType needs that slot.
		_localMyAtlas   = new UIAtlas[  _Manas.Length];
		_localMyMaterial= new Material[ _Manas.Length];
		
		_moveWaitTime = 0;
		_iconMode	  = eMode.Standby;
		_showActiveEffect = false;
		_sprite = _objIcon.GetComponent<UISprite>();
		_gageIndex = -1;
		_showManaAnimEffect = false;
	}
	
	///////////////////////////////////////
	/// update
	///////////////////////////////////////
	private void Update()
	{
		// The two move modes wait out _moveWaitTime before stepping. Standby runs the gauge-synced
		// pulse instead of a move.
		float delta_time = Time.deltaTime;
		
		switch (_iconMode) {
		case eMode.MoveLinear:
			if (_moveWaitTime > 0)				_moveWaitTime -= delta_time;
			else								UpdateMoveLinear();
			break;
		case eMode.MoveAnimation:
			if (_moveWaitTime > 0)				_moveWaitTime -= delta_time;
			else								UpdateMoveAnimation();
			break;
		case eMode.Scale:						UpdateScale();			break;
		case eMode.Disappear:					UpdateDisappear();		break;
		case eMode.Disappear2:					UpdateDisappear2();		break;
		case eMode.Fall:						UpdateFall();			break;
		case eMode.MoveToChara:					UpdateMoveToChara();	break;
		case eMode.Standby:						update_ManaAnimEffect(delta_time);	break;
		}
		
		// MoveTo hides the effect while moving. If it is still meant to be shown, it is
		// reactivated here at the current position.
		if (_showActiveEffect) {
			GameObject go = _activeEffect.gameObject;
			if (!go.activeInHierarchy) {
				go.SetActive(true);
				_activeEffect.localPosition = _currentPos;
			}
		}
	}
	
	public void OnDestroy()
	{
		// Covers the _ManasNum-1 extra sprites that chageManaType filled. It destroys their atlas
		// objects, which were instantiated and parented under this icon.
		for (int i=0; i<_ManasNum-1; ++i) {
			UISprite ui_sprite = _Manas[i];
			UIAtlas ui_atlas 	 = ui_sprite.atlas;
			if (ui_atlas != null) {
				GameObject.Destroy(ui_atlas.gameObject);	// シェーダーも使っているものなので消す
			}
		}
	}

	///////////////////////////////////////
	/// 初期化
	///////////////////////////////////////
	public void Initialize(ELEMENT_TYPE type, Vector3 position, bool animate,
						   GameObject nullActiveEffect, GameObject objEffPrefab)
	{
		// A single element becomes a one-bit flag; MAX becomes 0, which shows the empty sprite.
		ELEMENT_TYPE_FLAG type_flag = transELEMENT_TYPE_FLAG(type);
		Initialize(type_flag, position, animate, nullActiveEffect, objEffPrefab);
	}
	/// <summary>
	/// Places the icon at a world position and records the resulting local position as its current,
	/// start and target position. It creates the effect as a hidden child of nullActiveEffect,
	/// applies the element sprites and resets the icon to Standby with no gauge slot.
	/// </summary>
	public void Initialize(ELEMENT_TYPE_FLAG type_flag, Vector3 position, bool animate,
						   GameObject nullActiveEffect, GameObject objEffPrefab)
	{
		_ManasNum 	 = 1;
		_ManasFlag	 = type_flag;

		// Guard in case this runs before Awake has cached the transform.
		if (cachedTransform == null) {
			_myTrans = transform;
		}
		cachedTransform.position = position;
		
		Vector3 localPosition = cachedTransform.localPosition;
		
		_sprite  			= _objIcon.GetComponent<UISprite>();

		GameObject objEffect = NGUITools.AddChild(nullActiveEffect, objEffPrefab);
		_activeEffect 		 = objEffect.transform;
		_activeTweener   	 = objEffect.GetComponentInChildren<UITweener>();
		objEffect.SetActive(false);
		
		_currentPos  	= localPosition;
	    _startPos 		= localPosition;
	    _targetPos		= localPosition;
	    _moveSpeed		= Vector3.zero;
	    // Chooses whether the next MoveTo uses the curved animated move or the linear one.
	    _animFlag		= animate;
		_moveWaitTime	= 0;
		
		_activeEffect.localPosition = localPosition;

		chageManaType(type_flag);
	    
	    _iconMode 		= eMode.Standby;
		
		_gageIndex = -1;
	}

	///////////////////////////////////////
	//  描画タイプ変更
	///////////////////////////////////////
	public void chageManaType(ELEMENT_TYPE_FLAG type_flag)
	{
		// Hides all five extra sprites first, so sprites from a previous type do not stay visible.
		_Manas[0].cachedGameObject.SetActive(false);
		_Manas[1].cachedGameObject.SetActive(false);
		_Manas[2].cachedGameObject.SetActive(false);
		_Manas[3].cachedGameObject.SetActive(false);
		_Manas[4].cachedGameObject.SetActive(false);
		
		_ManasNum=0;
		int index=0;
		int temp_flag = (int)type_flag;
		int check_bit = 0X00;
		
		// Walks the bits from the lowest. For example, flag 0b10101 gives elements 0, 2 and 4: the
		// main sprite shows 0, _Manas[0] shows 2, _Manas[1] shows 4, and _ManasNum becomes 3.
		while (temp_flag != 0) {
			bool is_bit = ((temp_flag&1) != 0x00);
			if (is_bit) {
				ELEMENT_TYPE element_type = (ELEMENT_TYPE)check_bit;
				// A bit equal to MAX is skipped and not counted.
				if (element_type != ELEMENT_TYPE.MAX) {
					switch (index) {
					case 0:
						// Unityに貼り付けさせると属性変えの問題で
						// 平行移動と回転がバグるので、こういう処理でSpriteをリアルタイム入れ替え中
						_sprite.spriteName = _manaTexName[(int)element_type];
						break;
					case 1:
					case 2:
					case 3:
					case 4:
					// Elements after the sixth still raise index but match no case, so they are
					// not drawn.
					case 5:	// index==0使いの人が1個目、index==1使いの人が2個目
						int i1=index-1;
						UISprite ui_sprite=_Manas[i1];
						ui_sprite.spriteName = _manaTexName[(int)element_type];
						GameObject ui_go = ui_sprite.cachedGameObject;
						if (!ui_go.activeInHierarchy) {
							ui_go.SetActive(true);
						}
						if (_localMyAtlas[i1] == null || _localMyMaterial[i1] == null) {
							_localMyMaterial[i1] = new Material(_baseMaterial.shader);
		        			_localMyMaterial[i1].CopyPropertiesFromMaterial(_baseMaterial);
							_localMyAtlas[i1] = GameObject.Instantiate(_baseAtlas) as UIAtlas;
						}
						if (_localMyAtlas[i1] != null && _localMyMaterial[i1] != null) {
							_localMyAtlas[i1].transform.parent = cachedTransform;
							ui_sprite.atlas = null;									// 一旦nullしないと変更しない
							ui_sprite.atlas = _localMyAtlas[i1];
							ui_sprite.atlas.spriteMaterial = null;						// 一旦nullしないと変更しない
							ui_sprite.atlas.spriteMaterial = _localMyMaterial[i1];
							// The UV rectangle is read after the sprite name and atlas are set, so
							// it matches the new sprite.
							setShaderUV(ui_sprite);
						}
						break;
					}
					index++;
				}
			}
			temp_flag = temp_flag >> 1;
			check_bit++;
		}
		_ManasFlag	 = type_flag;
		_ManasNum	 = index;
		// With no element, the last texture entry is shown; otherwise sector angles are set with
		// no rotation offset.
		if (index <= 0) {
			_sprite.spriteName = _manaTexName[6];
		} else if (index > 0) {
			setShaderSectorParam(0);
		}
	}

	/// <summary>
	/// Sends the sprite's outer UV rectangle as (xMin, yMin, xMax, yMax) and its midpoint to the
	/// material. For example, x 0.25..0.5 and y 0..0.5 give a center of (0.375, 0.25).
	/// </summary>
	private void setShaderUV(UISprite ui_sprite)
	{
		Rect rect = ui_sprite.outerUV;
		Material ui_material = ui_sprite.material;
		Vector4 vec1 = new Vector4(rect.xMin, rect.yMin,
								   rect.xMax, rect.yMax);
		Vector4 vec2 = new Vector4(vec1.x+(vec1.z-vec1.x)*0.5f,
								   vec1.y+(vec1.w-vec1.y)*0.5f, 0, 0);
		ui_material.SetVector("_UV_value", vec1);
		ui_material.SetVector("_UV_center",vec2);
	}
	/// <summary>
	/// Splits the circle into _ManasNum sectors of 360/n degrees, starting from up and going
	/// clockwise. Each extra sprite gets its sector's start and end directions in _Sector, as xy
	/// and zw. For n=3, _Manas[0] gets (0,1) to (0.866,-0.5) and _Manas[1] gets (0.866,-0.5) to
	/// (-0.866,-0.5). A nonzero t rotates the starting direction.
	/// </summary>
	private void setShaderSectorParam(float t)
	{
		// One or no element needs no sector split.
		if (_ManasNum <= 1) {
			return;
		}
		int   divnum = _ManasNum;
		// part1
		float angle1 = (360.0f)/divnum;
		Vector3 vec3 = new Vector4(0,1,0);
		// part2
		t *= 0.5f;
		float t2 = t-(int)t;
		if (t2 < 0.5f) {
			float d_angle = t2*2.0f * 360.0f;
			vec3 = Quaternion.AngleAxis(d_angle, -Vector3.forward)*vec3;
		}
		for (int i=0; i<_ManasNum-1; ++i) {
			UISprite ui_sprite = _Manas[i];
			Vector4 vec = Vector4.zero;
			vec.x = vec3.x;
			vec.y = vec3.y;
			vec3 = Quaternion.AngleAxis(angle1, -Vector3.forward)*vec3;
			vec.z = vec3.x;
			vec.w = vec3.y;
			Material ui_material = ui_sprite.material;
			ui_material.SetVector("_Sector", vec);
		}
	}
	
	/// <summary>
	/// Final step of every terminal mode: destroys the effect object, then this icon's GameObject.
	/// </summary>
	public void DestroyIcon()
	{
		GameObject.Destroy(_activeEffect.gameObject);
		_activeEffect = null;
		_showActiveEffect = false;
		GameObject.Destroy(this.cachedGameObject);
	}
	
	public ELEMENT_TYPE_FLAG GetElementTypeFlag()
	{
		return _ManasFlag;
	}

	public bool isElementType(ELEMENT_TYPE type)
	{
		// 指定した属性か！検査
		bool is_flag = (((int)_ManasFlag &
						(0x0001<<(int)type)) != 0);
		return is_flag;
	}

	// マナの移動
	///////////////////////////////////////
	public void MoveTo(Vector3 pos, int index, float waitTime)
	{
		_gageIndex = index;
		
		Vector3 diff = _currentPos - pos;
		float len = diff.magnitude;
		// Targets under one unit away are ignored, and the mode is left unchanged.
		if (len < 1) return;

		_startPos	= _currentPos;
		_targetPos	= pos;
		
		Vector3 currentToTarget = (_targetPos - _startPos);
		// For a move of (100,0,0), the cross product with (0,0,-1) is (0,100,0), so the offset is
		// (0,10,0).
		_moveRandom		= Vector3.Cross(currentToTarget, new Vector3(0,0,-1)) * 0.1f;
		
		_moveTime = _moveTimeMax = 1.0f;
		_iconMode = _animFlag ? eMode.MoveAnimation : eMode.MoveLinear;
		_moveWaitTime = waitTime;
		
		// The linear move covers the distance in about 0.5 s; for a move of (100,0), the speed is
		// (200,0) per second.
		_moveSpeed.x = currentToTarget.x*2.0f;
		_moveSpeed.y = currentToTarget.y*2.0f;
	  
		//一定の速度で移動
		if (_iconMode == eMode.MoveLinear) {
			_moveTime = _moveTimeMax = 0.5f;
		}
		//エフェクト　発動中は非表示に
		_activeEffect.gameObject.SetActive(false);
		//サウンド１回だけなら
		_reqSound = _iconMode == eMode.MoveAnimation;
	}
	
	/// <summary>
	/// Places the icon instantly without changing its mode.
	/// </summary>
	public void SetPosition(Vector3 pos)
	{
		cachedTransform.localPosition 	= pos;
		_currentPos = pos;
		_activeEffect.localPosition 	= pos;
	}

	public Vector3 GetPosition()
	{
		return cachedTransform.localPosition;
	}
	
	// 消去
	///////////////////////////////////////
	public void Erase()
	{
		endManaAnimEffect();
		_iconMode = eMode.Disappear;
		SetActiveEffect(false);
	}

	// 消去
	///////////////////////////////////////
	public void Erase2()
	{
		endManaAnimEffect();
		_iconMode = eMode.Disappear2;
		// Detached, so the arc in UpdateDisappear2 runs in world coordinates.
		cachedTransform.parent = null;
		_eraseTime 		= 1.0f;
		_eraseTimeMax 	= _eraseTime;
		_eraseStartPos 	= cachedTransform.position;
		SetActiveEffect(false);
	}
	
	// 落下
	///////////////////////////////////////
	public void Fall(float dir)
	{
		Fall(dir, 1.0f);
	}
	/// <summary>
	/// dir scales the horizontal drift, and sp scales both the drift and the drop.
	/// </summary>
	public void Fall(float dir, float sp)
	{
		endManaAnimEffect();
		_iconMode = eMode.Fall;
		_eraseTime = 0;
		_fallDir		= dir;
		_eraseStartPos = cachedTransform.position;
		_fallSpeed	= sp;
	}
	
	// キャラに移動
	///////////////////////////////////////
	public void MoveToChara(CharaBehavior chara)
	{
		_targetChara = new WeakReferenceGeneric<CharaBehavior>( chara );		
		// The icon is moved to the character only to read that spot in local coordinates. The next
		// UpdateMoveToChara writes the interpolated position.
		Vector3 pos = CameraManager.Get().GetPositionWorldToGui( _targetChara.Target.cachedTransform.position );
		pos.z = 0;
		cachedTransform.position = pos;
		Vector3 localPosition = cachedTransform.localPosition;
		_startPos		= _currentPos;
		_targetPos		= localPosition;
		_moveTime = _moveTimeMax = 0.3f;
		_iconMode = eMode.MoveToChara;
	}

	// ゲッター　ゲージの位置
	///////////////////////////////////////
	public int GetGageIndex()
	{
		return _gageIndex;
	}
	
	//  フレアのON/OFF
	///////////////////////////////////////
	public void SetActiveEffect(bool active)
	{
		// Enabling also restarts the effect's tween. The flag lets Update show the effect again
		// after MoveTo hid it.
		if (!active) { 
			_activeEffect.gameObject.SetActive(false);
		} else {
			_activeEffect.gameObject.SetActive(true);
			_activeTweener.Play(true);
			_activeTweener.Reset();
		}
		_showActiveEffect = active;
	}
	//  フレアのステート
	///////////////////////////////////////
	public bool IsActive()
	{
		return _showActiveEffect;
	}
	//  Standby状態か？
	///////////////////////////////////////
	public bool IsStandby()
	{
		return _iconMode == eMode.Standby;
	}
	//  移動アニメ状態か？
	///////////////////////////////////////
	public bool IsMoveAnim()
	{
		return _iconMode == eMode.MoveAnimation;
	}

	private void UpdateMoveLinear()
	{
		float delta_time = Time.deltaTime;
		_moveTime-=delta_time;
		
		//移動量
		float x = _moveSpeed.x * delta_time;
		float y = _moveSpeed.y * delta_time;

		_currentPos.x += x;
		_currentPos.y += y;
		
		//残り距離
		Vector3 currentToTarget = (_targetPos-_currentPos);
		
		//ターゲットとの距離
		float len = currentToTarget.magnitude;
		
		//同じ座標を往復していたら・・・
		Vector2 diff = new Vector2(x,y);
		float diffLen = diff.magnitude;
		// Snaps to the target when this frame's step is longer than the remaining distance or the
		// time has run out, which stops any overshoot from oscillating.
		if ((len < diffLen) || _moveTime<0){ 
			_currentPos = _targetPos;
			_iconMode = eMode.Standby;
		}

		cachedTransform.localPosition 	= _currentPos;
		_activeEffect.localPosition 	= _currentPos;
		
		cachedTransform.localScale = Vector3.one;
		_activeEffect.localScale = Vector3.one;
	}
	
	private void UpdateMoveAnimation()
	{
		_moveTime -= Time.deltaTime;
		// Progress is eased quadratically. At half time, t = 0.25, sin(0.25π) is about 0.707, and
		// the scale is about 2.41; the peak of 3 comes at t = 0.5.
		float t = 1.0f - _moveTime/_moveTimeMax;
		t = t*t;
		
		float sc_t = Mathf.Sin(Mathf.PI*t);
		float pc_t = Mathf.Cos(0.5f*Mathf.PI*t);
		
		Vector3 scale = Vector3.one * (1f + 2f*sc_t);
		
		_currentPos = pc_t*_startPos + (1f-pc_t)*_targetPos + sc_t * _moveRandom;
		
		cachedTransform.Rotate(0, 0, 500 * Time.deltaTime);
		
		// Checked after the step because _moveTime can go below zero, which makes t exceed 1.
		if (t >= 1.0f) {
			_animFlag = false;
			_currentPos		 = _targetPos;
			scale 			 = Vector3.one;
			cachedTransform.rotation = Quaternion.identity;
			_moveTime		 = _moveTimeMax = 0.2f;
			_iconMode 		 = eMode.Scale;

			// On arrival, the camera shakes and a 0.2 s bounce (Scale mode) follows.
			CameraManager.Get().SetShake(0.2f, 0.5f);
		}
		
		cachedTransform.localPosition = _currentPos;
		_activeEffect.localPosition = _currentPos;
		
		cachedTransform.localScale    = scale;
		_activeEffect.localScale      = scale;
		
		if (_reqSound) {
			_reqSound = false;
			SoundManager.GetSePlayer().PlaySE("SE_BATTLE_ITEM");		// 指定位置までプレイヤーが動き終わり
		}
	}
	
	private void UpdateScale()
	{
		_moveTime-=Time.deltaTime;
		
		// The phase runs from π down to 0, so the scale goes 1, 1.2, 1; once the remaining time
		// drops to zero or below, the sine turns non-positive and the icon returns to Standby.
		float sin = Mathf.Sin(_moveTime/_moveTimeMax*Mathf.PI);
		Vector3 scale = Vector3.one * (1.0f+sin*0.2f);
		
		if(sin<=0f){
			scale = Vector3.one;
			_iconMode=eMode.Standby;
		}
		
		cachedTransform.localScale = scale;
		_activeEffect.localScale = scale;
	}
	
	private void UpdateDisappear()
	{
		Vector3 scale = this.cachedTransform.localScale;
		scale.x=Mathf.Max(0,scale.x-0.1f);
		scale.y=Mathf.Max(0,scale.y-0.1f);
		this.cachedTransform.localScale = scale;
		
		if (scale.x <= 0 || scale.y <= 0) {					// 0以下になったら消す
			DestroyIcon();
		}
	}

	/// <summary>
	/// Over one second, the icon moves t world units right and follows sin(1.5πt) vertically: up to
	/// +1 at t=1/3, back to 0 at 2/3 and down to -1 at 1.
	/// </summary>
	private void UpdateDisappear2()						// ParentからDetechして消す
	{
		_eraseTime = _eraseTime-Time.deltaTime;
		
		// 終了
		if (_eraseTime <= 0) {
			DestroyIcon();
			return;
		}
		// 移動
		float t = 1-(_eraseTime/_eraseTimeMax);
		
		Vector3 pos = _eraseStartPos;
		float sin = Mathf.Sin(1.5f*Mathf.PI*t);
		pos.x = pos.x+t;
		pos.y = pos.y+sin;
		cachedTransform.position = pos;
	}

	private void UpdateFall()
	{
		float delta_time = Time.deltaTime;
		_eraseTime += delta_time;
		
		Vector3 pos = _eraseStartPos;
		pos.x = pos.x+_fallDir*_fallSpeed*_eraseTime;
		// The drop is (2·sp·time)²; with sp=1 after 0.5 s, y has dropped 1 and x has moved
		// dir·0.5.
		pos.y = pos.y-_fallSpeed*2.0f*_eraseTime*_fallSpeed*2.0f*_eraseTime;
		cachedTransform.position = pos;
		
		// 終了
		pos = cachedTransform.localPosition;
		// Destroyed once the local y is below half the screen height under the origin.
		if ((-0.5f*Screen.height) > pos.y) {
			DestroyIcon();
		}
	}

	private void UpdateMoveToChara()
	{
		if ((_targetChara!=null) && (_targetChara.Target != null)) {
			// トレースする
			Vector3 pos = CameraManager.Get().GetPositionWorldToGui( _targetChara.Target.cachedTransform.position );
			pos.z = 0;
			cachedTransform.position = pos;
			_targetPos = cachedTransform.localPosition;
		}
		
		_moveTime-=Time.deltaTime;
		float t = 1.0f-(_moveTime/_moveTimeMax);
		float t_sin = Mathf.Sin(0.5f*Mathf.PI*t);
		float t_cos = Mathf.Cos(0.5f*Mathf.PI*t);
		Vector3 scale = Vector3.one * (0.7f+t_cos*0.3f);
		
		// The cosine weight falls from 1 to 0, so the position goes from start to target and the
		// scale shrinks from 1 to 0.7.
		_currentPos = Vector3.Lerp(_targetPos, _startPos, t_cos);
		
		cachedTransform.localPosition 	= _currentPos;
		_activeEffect.localPosition		= _currentPos;
		
		cachedTransform.localScale	   = scale;
		_activeEffect.localScale	   = scale;
		
		// 消滅
		if (_moveTime <= 0f) {
			DestroyIcon();
		}
		
	}

	public void startManaAnimEffect()
	{
		// The entry countdown is restarted only if the pulse was off, so repeated calls do not
		// restart the pop.
		if (!_showManaAnimEffect) {
			_ManaAnimEffectFirst 	= _ManaAnimEffectFirstMax;		// 移動時間
		}
		_showManaAnimEffect 		= true;
		_showManaAnimEffect_endreq	= false;
	}

	public void endManaAnimEffect()
	{
		_showManaAnimEffect_endreq	= true;
		// 移動終了した彼を止めたいので・・・
		if (_showManaAnimEffect && (_iconMode == eMode.Standby)) {
			cachedTransform.localScale = Vector3.one;
		}
	}
	
	private void update_ManaAnimEffect(float delta_time)
	{
		if (_showManaAnimEffect_endreq) {
			_showManaAnimEffect_endreq	= false;
			_showManaAnimEffect			= false;
		}

		if (!_showManaAnimEffect) {				// off
			return;
		}

		InterfaceManager IM = InterfaceManager.Get();
		if (IM == null) {
			return;
		}
		
		PanelManaGage manaGage = IM.GetManaGagePanel();
		if (manaGage == null) {
			return;
		}
		
		float t1 = 0;
		// 発動時
		if (_ManaAnimEffectFirst > 0) {
			_ManaAnimEffectFirst -= delta_time;
			if (_ManaAnimEffectFirst < 0) {
				 _ManaAnimEffectFirst = 0;
			}
			t1 = _ManaAnimEffectFirst/_ManaAnimEffectFirstMax;
		}
		
		// サイン
		float timer = manaGage.ManaAnimTimer;
		// The timer is read from the gauge panel, so icons using the same panel bounce in step.
		// Timer 0.5 gives sin_t 0.25 and a vertical scale of about 1.256; the amplitude decays
		// across each 2 s period.
		float sin_t = (timer%2.0f)*0.5f;
		float scale = 1.0f+(0.2f+0.2f*Mathf.Sin(12.5f*2.0f*Mathf.PI*sin_t))*(1-sin_t);
		float scale2 = 1.0f+0.6f*Mathf.Sin(Mathf.PI*t1);
		if (scale2 > 1.0f) {
			scale = 1.0f;
		}
		
		Vector3 s = Vector3.one;
		s.x = scale2;
		s.y = scale*scale2;
		s.z = scale2;
		cachedTransform.localScale = s;
	}

	// 属性判定
	//---------------------------
	///////////////////////////////////////
	public static bool isManaContains(ELEMENT_TYPE_FLAG type_flag, List<ELEMENT_TYPE> list)
	{
		for (int i=0; i<list.Count; ++i) {
			ELEMENT_TYPE type = list[i];
			bool is_flag = (((int)type_flag & (0x0001<<(int)type)) != 0);
			if (is_flag) {
				return true;
			}
		}
		return false;
	}
	///////////////////////////////////////
	// flagエレメント中 最上位のビットのもの
	///////////////////////////////////////
	public static ELEMENT_TYPE getFirstElement(ELEMENT_TYPE_FLAG type_flag)
	{
		ELEMENT_TYPE ret = ELEMENT_TYPE.MAX;
		int temp_flag = (int)type_flag;
		int check_bit = 0X00;
		
		while (temp_flag != 0) {
			bool is_bit = ((temp_flag&1) != 0x00);
			if (is_bit) {			// 入ってたら
				ret = (ELEMENT_TYPE)check_bit;
			}
			temp_flag = temp_flag >> 1;
			check_bit++;
		}
		return ret;
	}
	///////////////////////////////////////
	// flagエレメント中 数
	///////////////////////////////////////
	public static int countELEMENT_TYPE_FLAG(ELEMENT_TYPE_FLAG type_flag)
	{
		uint v = (uint)type_flag;
		int ret = 0;
		// Each pass clears the lowest set bit, so 0b1011 takes three passes and gives 3.
		for (; v != 0; ret++) {
			v &= v - 1;
		}
		return ret;
	}
	///////////////////////////////////////
	// flagエレメントに指定 属性があるか
	///////////////////////////////////////
	public static bool checkElementType(ELEMENT_TYPE_FLAG type_flag, ELEMENT_TYPE type)
	{
		bool is_flag = (((int)type_flag & (0x0001<<(int)type)) != 0);				// 要素Typeのとこのフラグ検出
		return is_flag;
	}
	
	///////////////////////////////////////
	//  ELEMENT_TYPE->ELEMENT_TYPE_FLAG
	///////////////////////////////////////
	public static ELEMENT_TYPE_FLAG transELEMENT_TYPE_FLAG(ELEMENT_TYPE type)
	{
		// MAX maps to the empty flag; otherwise type 3, for example, gives 1<<3 = 8.
		if (ELEMENT_TYPE.MAX == type) {
			return (ELEMENT_TYPE_FLAG)0;
		}
		ELEMENT_TYPE_FLAG ret = (ELEMENT_TYPE_FLAG)(0x1<<(int)type);
		return ret;
	}
	
	///////////////////////////////////////
	//  ELEMENT_TYPE_FLAGに追加する
	///////////////////////////////////////
	public static ELEMENT_TYPE_FLAG addELEMENT_TYPE_FLAG(ELEMENT_TYPE_FLAG flag, ELEMENT_TYPE type)
	{
		ELEMENT_TYPE_FLAG up_flag = ManaIcon.transELEMENT_TYPE_FLAG(type);		// 属性のＩＤ->FLAG
		// A bit that is already set leaves the flag unchanged, and so does MAX, because it maps to
		// 0.
		ELEMENT_TYPE_FLAG ret = (ELEMENT_TYPE_FLAG)((int)flag | (int)up_flag);	// 加える
		return ret;
	}
}
