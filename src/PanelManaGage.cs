/*
 * Keeps a fixed row of mana icon slots for a battle screen: produces icons, removes them on
 * damage, skill use or filtering, and answers how many of each element are held. `_manaList` holds
 * the icons in slot order, and `_isFilled` records which indices have already been sent to their
 * slot position. Any method that adds or removes an icon only changes the list and clears flags.
 * On the next frame `Update` finds the first unfilled index and calls `SortIcons`, which moves
 * icons into their slots and refreshes the character panel's highlights. `Awake` must run before
 * any producer, since it sizes the arrays and loads the icon and effect prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

// マナオブジェクトを管理する
public class PanelManaGage : MonoBehaviour
{
	public Camera _guiCam;
	[SerializeField]
	public Transform[]	_nullManaPos;
	public GameObject	_nullManaIcon;
	public GameObject	_nullManaGageObj;
	private Transform	_nullManaGageTrans;

	/// <summary>
	/// Held icons; list index equals slot index, and index 0 is the oldest icon, which is the one
	/// evicted on damage or forced production.
	/// </summary>
	List<ManaIcon> _manaList;
	Vector3[]	_manaPos;
	/// <summary>
	/// True once the icon at that index has been told to move to its slot; a false entry below the
	/// list count makes `Update` re-sort from there.
	/// </summary>
	bool[]		_isFilled;
	Vector3		_defaultPos;
	ManaIcon	_dragTarget;

	/// <summary>
	/// Vertical shake state; `_shakeTime` counts down from `_shakeTimeMax` and the amplitude scales
	/// with the remaining fraction.
	/// </summary>
	bool		_shakeFlag;
	float		_shakeTime;
	float		_shakeTimeMax;
	float		_shakePower;

    /// <summary>
    /// Damage accumulated toward breaking one icon; reset when it passes 2 or by `clearManaDamage`.
    /// </summary>
    int _manaDamage = 0;
    /// <summary>
    /// Grows by frame time on every `Update` and is never reset here; exposed read-only through
    /// `ManaAnimTimer`.
    /// </summary>
    float _ManaAnimTimer = 0.0f;
    public float ManaAnimTimer
    {
        get
        {
            return _ManaAnimTimer;
        }
    }

    GameObject _objManaIconPrefab = null;
    GameObject _objManaEffectPrefab = null;

	public void Awake()
	{
		Vector3 pos = _nullManaPos[0].position;
		Vector3 pos2 = _nullManaPos[1].position;
		// Extrapolates the spawn x past the slot row from the spacing of slots 0 and 1. For
		// example, with 8 slots, slot 0 at x=0 and slot 1 at x=1: fx = 0 - (0-1)*(8*10/8) = 10,
		// i.e. ten slot-spacings beyond slot 0 on slot 1's side.
		float fx = pos.x-(pos.x-pos2.x)*(_nullManaPos.Length*10f/8f);
		int max = _nullManaPos.Length;
		_manaList = new List<ManaIcon>(max);
		_manaPos = new Vector3[max];
		_isFilled = new bool[max];
		for( int i=0; i<max; i++ )
		{
			// Slot targets are stored as local positions, while the default spawn point is built
			// from world positions.
			_manaPos[i] = _nullManaPos[i].localPosition;
			_isFilled[i] = false;
		}
		// Spawn point used when no position is given; its z also becomes the z of every GUI-space
		// spawn position.
		_defaultPos = new Vector3(fx,pos.y,pos.z);
		_nullManaGageTrans = _nullManaGageObj.transform;

        _objManaIconPrefab = Resources.Load("2D/Prefab/Battle/jem_b_1") as GameObject;
        _objManaEffectPrefab = Resources.Load("2D/Prefab/Battle/jem_eff_1") as GameObject;
	}

    public void OnDestroy()
    {
        _manaList = null;
        _objManaIconPrefab = null;
        _objManaEffectPrefab = null;
    }

    public void Update()
    {
		float	delta = Time.deltaTime;

        _ManaAnimTimer += delta;

        // Only the first gap below the icon count triggers a re-sort, at most once per frame, and
        // `SortIcons` then handles every index from that gap onward.
        int license = _manaList.Count;
		for( int i=0; i<_isFilled.Length; i++ )
		{
			if( i<license )
			{
				if( !_isFilled[i] )
				{
					SortIcons( i );
					break;
				}
			}
		}

		if( _shakeFlag ){
			_shakeTime -= Time.deltaTime;
			if( _shakeTime>0 ){
				// `rate` falls from 1 to 0, so the offset decays to zero. `sin(14*PI*rate)` gives
				// seven full oscillations over the shake. Only y is offset, and x and z are set to
				// 0.
				float rate = _shakeTime/_shakeTimeMax;
				Vector3 v = Vector3.zero;
				v.y = rate * (_shakePower * Mathf.Sin( 14.0f*Mathf.PI*rate ));
				_nullManaGageTrans.localPosition = v;
			}
			else{
				_shakeFlag = false;
			}
		}
    }

	public void dispManaGage( bool bDisp )
	{
		_nullManaGageObj.SetActive( bDisp );
	}
		
	/// <summary>
	/// Instantiates the icon prefab as a child of the icon parent object through NGUI and
	/// initializes it with the effect prefab. It does not add the icon to the list or give it a
	/// slot.
	/// </summary>
	public ManaIcon makeIcon( ELEMENT_TYPE_FLAG type, Vector3 pos2d, bool animate )
	{
        GameObject parent_obj = _nullManaIcon;
        GameObject jemObject = NGUITools.AddChild(parent_obj, _objManaIconPrefab);
		ManaIcon icon = jemObject.GetComponent<ManaIcon>();
		icon.Initialize( type, pos2d, animate, parent_obj, _objManaEffectPrefab );
		return icon;
	}

	public float DefaultZ
	{
		get{
			return _defaultPos.z;
		}
	}

	/// <summary>
	/// Restarts the shake from full strength even if one is running.
	/// </summary>
	public void shakeManaPanel( float time, float power )
	{
		_shakeFlag = true;
		_shakeTime = time;
		_shakeTimeMax = time;
		_shakePower = power;
	}
	public void addManaDamage( int damage )
	{
		_manaDamage += damage;
		// Icons break only when the running total reaches 3 or more. Hits of 1 play the guard
		// sound twice, and the third hit breaks one icon. A single hit of 5 still breaks only one
		// icon, and the excess is discarded.
		if( _manaDamage > 2 ){
			_manaDamage = 0;
			if( GetCurrentManaNum() > 0 ){
				// Removes the oldest icon; the damage sound plays even when no icon is left to
				// break.
				ManaIcon	icon = _manaList[0];
				icon.Erase2();
				_manaList.Remove( icon );
				_isFilled[0]=false;
			}
            SoundManager.GetSePlayer().PlaySE("SE_DAMAGE_01", Vector3.zero, 1.0f, false, 1.5f);
		}
		else{
            SoundManager.GetSePlayer().PlaySE("SE_GUARD", Vector3.zero, 1.0f, false, 1.5f);
		}
	}
	public void clearManaDamage()
	{
		_manaDamage = 0;
	}

	public void breakAllMana()
	{
		foreach( ManaIcon icon in _manaList )
		{
			icon.Erase2();
		}
		_manaList.Clear();
		for( int i=0; i<_isFilled.Length; i++ )
		{
			_isFilled[i]=false;
		}
	}

	public void breakMana( ELEMENT_TYPE type, int num )
	{
		List<ManaIcon>	erase_list = new List<ManaIcon>();
		// Erases matching icons in ascending order of their flag number (1 to 6), then list order
		// within each number, until `num` icons are gone. Icons with other flag numbers are never
		// chosen.
		for( int search_icon_num=1; search_icon_num<=6; search_icon_num++ )
		{
			for( int i=0; i<_manaList.Count; i++ )
			{
				ManaIcon icon = _manaList[i];
				int flag_num = icon.getManaFlagNum();
				if( flag_num == search_icon_num && num>0 && icon.isElementType(type) )
				{
					erase_list.Add( icon );
					icon.Erase2();
					// Cleared at the icon's current index while the list is still intact, so the
					// next `Update` re-sorts from the first erased position.
					_isFilled[i] = false;
					num--;
				}
				if( num<=0 ){
					break;
				}
			}
			if( num<=0 ){
				break;
			}
		}

		if( erase_list.Count > 0 )
		{
			for( int i=0; i<erase_list.Count; i++ )
			{
				ManaIcon	icon = erase_list[i];
				// Removal is deferred until the scan ends, so indices used in the loop above stay
				// aligned with `_isFilled`.
				_manaList.Remove( icon );
			}
		}
	}

	public	int	GetCurrentManaNum()
	{
		return	_manaList.Count;
	}
	public	int	GetCurrnetManaNum(int job_flag)
	{
		int	count = 0;
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon icon = _manaList[i];
			int elem_type = (int)icon.GetElementTypeFlag();
			// Counts an icon when its element flag shares any bit with `job_flag`, so a combined
			// mask counts each icon once.
			if( ( job_flag & elem_type ) != 0 )
			{
				count++;
			}
		}
		return	count;
	}
	public	int	GetCurrnetJobManaNum()
	{
		return GetCurrnetManaNum( (int)(ELEMENT_TYPE_FLAG.RED |
                                        ELEMENT_TYPE_FLAG.BLUE |
                                        ELEMENT_TYPE_FLAG.GREEN |
                                        ELEMENT_TYPE_FLAG.YELLOW |
                                        ELEMENT_TYPE_FLAG.PURPLE) );
	}
    public int GetCurrnetScrapManaNum()
    {
        return GetCurrnetManaNum((int)(ELEMENT_TYPE_FLAG.SCRAP));
    }
	/// <summary>
	/// Index is a slot index; `List` indexing throws outside 0..count-1.
	/// </summary>
	public	ELEMENT_TYPE_FLAG	GetManaType(int index)
	{
		ELEMENT_TYPE_FLAG		elem_type = _manaList[index].GetElementTypeFlag();
		return	elem_type;
	}
	public	int	GetMaxManaNum()
	{
		return	_isFilled.Length;
	}

	// XX屬性の属性をロード権利を持っているか？
	public bool isCurrentManaJob_and( int job_flag, int num )
	{
		// バグ向け
		if( job_flag == 0 )
		{
			// A zero job flag means any element counts: true when the total held reaches `num`.
			int	mana_num = GetCurrentManaNum();
			if( mana_num < num ){
				return false;
			}
			return true;
		}

		// 情報抜き取り
		int [] mana_counts = new int[6];
		// Builds a per-bit histogram: for each icon, every set bit k of its element flag adds one
		// to `mana_counts[k]`. For example, a flag of 0b1010 adds to counts 1 and 3. Only bits 0
		// to 5 have a counter.
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon icon = _manaList[i];
            ELEMENT_TYPE_FLAG mana_type1 = icon.GetElementTypeFlag();
			int mana_type = (int)mana_type1;
			int shift_count = 0;
			while( mana_type != 0 )
			{
				bool is_type = ( ( mana_type & 1 ) != 0 );
				if( is_type )
				{
					mana_counts[shift_count]++;
				}
				mana_type >>= 1;
				shift_count++;
			}
		}

		// チェック
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.WARRIOR) && mana_counts[3]<num )
		{
			return false;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.ARCHERY) && mana_counts[4]<num )
		{
			return false;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.WIZARD) && mana_counts[2]<num )
		{
			return false;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.HEALER) && mana_counts[1]<num )
		{
			return false;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.SHIELD) && mana_counts[0]<num )
		{
			return false;
		}
		return true;
	}

	// XX屬性の属性をロード権利を持っているか？
	public bool isCurrentManaJob_or( int job_flag, int num )
	{
		// バグ向け
		if( job_flag == 0 )
		{
			int	mana_num = GetCurrentManaNum();
			if( mana_num >= num ){
				return true;
			}
			return false;
		}

		// 情報抜き取り
		int [] mana_counts = new int[6];
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon icon = _manaList[i];
            ELEMENT_TYPE_FLAG mana_type1 = icon.GetElementTypeFlag();
			int mana_type = (int)mana_type1;
			int shift_count = 0;
			while( mana_type != 0 )
			{
				bool is_type = ( ( mana_type & 1 ) != 0 );
				if( is_type )
				{
					mana_counts[shift_count]++;
				}
				mana_type >>= 1;
				shift_count++;
			}
		}

		// チェック
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.WARRIOR) && mana_counts[3]>=num )
		{
			return true;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.ARCHERY) && mana_counts[4]>=num )
		{
			return true;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.WIZARD) && mana_counts[2]>=num )
		{
			return true;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.HEALER) && mana_counts[1]>=num )
		{
			return true;
		}
		if( Constants.GetJobFlag(job_flag, JOB_TYPE.SHIELD) && mana_counts[0]>=num )
		{
			return true;
		}
		return false;
	}

	// XX屬性の属性をロード権利を持っているか調べつつ、マナアニメーションセットを行う
	// ANDの検索
	public void isCurrentManaJob_and_animset( int job_flag, int num )
	{
		// バグ向け
		if( job_flag == 0 )
		{
			int	mana_num = GetCurrentManaNum();
			if( mana_num >= num ){
				for( int i=0; i<num; i++ )
				{
					ManaIcon icon = _manaList[i];
					icon.startManaAnimEffect();
				}
			}
		}
		else
		{
			// 情報抜き取り
			int [] mana_counts = new int[6];
			for( int i=0; i<_manaList.Count; i++ )
			{
				ManaIcon icon = _manaList[i];
                ELEMENT_TYPE_FLAG mana_type1 = icon.GetElementTypeFlag();
				int mana_type = (int)mana_type1;
				int shift_count = 0;
				while( mana_type != 0 )
				{
					bool is_type = ( ( mana_type & 1 ) != 0 );
					if( is_type )
					{
						mana_counts[shift_count]++;
					}
					mana_type >>= 1;
					shift_count++;
				}
			}

			// First confirms that every requested job has enough icons, mirroring
			// `isCurrentManaJob_and`, before any animation starts.
			bool is_search_flag = true;
			// チェック
			if( Constants.GetJobFlag(job_flag, JOB_TYPE.WARRIOR) && mana_counts[3]<num )
			{
				is_search_flag = false;
			}
			if( is_search_flag && Constants.GetJobFlag(job_flag, JOB_TYPE.ARCHERY) && mana_counts[4]<num )
			{
				is_search_flag = false;
			}
			if( is_search_flag && Constants.GetJobFlag(job_flag, JOB_TYPE.WIZARD) && mana_counts[2]<num )
			{
				is_search_flag = false;
			}
			if( is_search_flag && Constants.GetJobFlag(job_flag, JOB_TYPE.HEALER) && mana_counts[1]<num )
			{
				is_search_flag = false;
			}
			if( is_search_flag && Constants.GetJobFlag(job_flag, JOB_TYPE.SHIELD) && mana_counts[0]<num )
			{
				is_search_flag = false;
			}
			if( is_search_flag ){
				// Once all jobs pass, each requested job animates `num` icons of its element. The
				// element order is RED, YELLOW, PURPLE, GREEN, BLUE, matching the bit order used
				// above.
				if( Constants.GetJobFlag(job_flag, JOB_TYPE.WARRIOR) && mana_counts[3]>=num )
				{
					isCurrentManaJob_animset_sub( ELEMENT_TYPE.RED, num );
				}
				if( Constants.GetJobFlag(job_flag, JOB_TYPE.ARCHERY) && mana_counts[4]>=num )
				{
					isCurrentManaJob_animset_sub( ELEMENT_TYPE.YELLOW, num );
				}
				if( Constants.GetJobFlag(job_flag, JOB_TYPE.WIZARD) && mana_counts[2]>=num )
				{
					isCurrentManaJob_animset_sub( ELEMENT_TYPE.PURPLE, num );
				}
				if( Constants.GetJobFlag(job_flag, JOB_TYPE.HEALER) && mana_counts[1]>=num )
				{
					isCurrentManaJob_animset_sub( ELEMENT_TYPE.GREEN, num );
				}
				if( Constants.GetJobFlag(job_flag, JOB_TYPE.SHIELD) && mana_counts[0]>=num )
				{
					isCurrentManaJob_animset_sub( ELEMENT_TYPE.BLUE, num );
				}
			}
		}
	}
	/// <summary>
	/// Starts the animation on the first `num` icons of `etype` in slot order.
	/// </summary>
	private void isCurrentManaJob_animset_sub( ELEMENT_TYPE etype, int num )
	{
		int	mana_num = 0;
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon icon = _manaList[i];
			if( icon.isElementType( etype ) )
			{
				icon.startManaAnimEffect();
				mana_num++;
				// The count is checked after each animation, so a `num` of 0 or less still
				// animates the first matching icon.
				if( mana_num>=num )
				{
					break;
				}
			}
		}
	}

	// XX屬性の属性をロード権利を持っているか調べつつ、マナアニメーションセットを行う
	// OR検索
	public void isCurrentManaJob_or_animset( int job_flag, int num )
	{
		// バグ向け
		if( job_flag == 0 )
		{
			int	mana_num = GetCurrentManaNum();
			if( mana_num >= num ){
				for( int i=0; i<num; i++ )
				{
					ManaIcon icon = _manaList[i];
					icon.startManaAnimEffect();
				}
			}
		}
		else
		{
			// 情報抜き取り
			int [] mana_counts = new int[6];
			for( int i=0; i<_manaList.Count; i++ )
			{
				ManaIcon icon = _manaList[i];
                ELEMENT_TYPE_FLAG mana_type1 = icon.GetElementTypeFlag();
				int mana_type = (int)mana_type1;
				int shift_count = 0;
				while( mana_type != 0 )
				{
					bool is_type = ( ( mana_type & 1 ) != 0 );
					if( is_type )
					{
						mana_counts[shift_count]++;
					}
					mana_type >>= 1;
					shift_count++;
				}
			}

			// チェック
			if( Constants.GetJobFlag(job_flag, JOB_TYPE.WARRIOR) && mana_counts[3]>=num )
			{
				isCurrentManaJob_animset_sub( ELEMENT_TYPE.RED, num );
			}
			if( Constants.GetJobFlag(job_flag, JOB_TYPE.ARCHERY) && mana_counts[4]>=num )
			{
				isCurrentManaJob_animset_sub( ELEMENT_TYPE.YELLOW, num );
			}
			if( Constants.GetJobFlag(job_flag, JOB_TYPE.WIZARD) && mana_counts[2]>=num )
			{
				isCurrentManaJob_animset_sub( ELEMENT_TYPE.PURPLE, num );
			}
			if( Constants.GetJobFlag(job_flag, JOB_TYPE.HEALER) && mana_counts[1]>=num )
			{
				isCurrentManaJob_animset_sub( ELEMENT_TYPE.GREEN, num );
			}
			if( Constants.GetJobFlag(job_flag, JOB_TYPE.SHIELD) && mana_counts[0]>=num )
			{
				isCurrentManaJob_animset_sub( ELEMENT_TYPE.BLUE, num );
			}
		}
	}
    // フィールド上にアイコンマナの生成
    public bool ProduceManaFromField(ELEMENT_TYPE_FLAG type, Vector3 pos3d)
    {
        // Converts the world position to GUI space, then uses the non-forced GUI path.
        Vector3 targetGuiPos = CameraManager.Get().GetPositionWorldToGui(pos3d);

        return ProduceManaFromGUI(type, targetGuiPos);
    }
    public bool ProduceManaFromField(ELEMENT_TYPE_FLAG type, Vector3 pos3d, bool bForce)
    {
        Vector3 targetGuiPos = CameraManager.Get().GetPositionWorldToGui(pos3d);

        return ProduceManaFromGUI(type, targetGuiPos, bForce);
    }
    // GUI上にアイコンマナの生成
    public bool ProduceManaFromGUI(ELEMENT_TYPE_FLAG type, Vector3 guiPos)
    {
        bool bIsProduced = ProduceManaFromGUI(type, guiPos, false);
        return bIsProduced;
    }
    public bool ProduceManaFromGUI(ELEMENT_TYPE_FLAG type, Vector3 guiPos, bool bForce)
    {
        // The caller's z is replaced so spawned icons share the gauge's depth.
        guiPos.z = _defaultPos.z;
        bool bIsProduced = false;
        // The forced path evicts the oldest icon when full and skips the active-element check, so
        // it always returns true.
        if (bForce)
        {
            bIsProduced = AddManaForce(type, guiPos, true);
        }
        else
        {
            bIsProduced = AddMana(type, guiPos, true);
        }
        return bIsProduced;
    }
	// マナの生成
	public bool ProduceMana( ELEMENT_TYPE_FLAG type )
	{
		// Spawns at the default point without the move animation.
		bool is_produced = AddMana( type, _defaultPos, false );
		return is_produced;
	}
	// マナのランダム生成（生成位置はデフォルト）
	public bool ProduceRandomMana( int num )
	{
		return ProduceRandomMana( num, _defaultPos );
	}
	// マナのランダム生成(生成位置は指定)
	public bool ProduceRandomMana( int num, Vector3 pos )
	{
		return ProduceRandomMana( num, pos, false );
	}
    // マナのランダム生成(生成を指定3D座標で指定)
    public bool ProduceRandomManaFromField(int num, Vector3 pos, bool animation)
    {
        Vector3 targetGuiPos = CameraManager.Get().GetPositionWorldToGui(pos);
        targetGuiPos.z = _defaultPos.z;

        return ProduceRandomMana(num, targetGuiPos, animation);
    }
	// マナのランダム生成(生成位置,アニメーションは指定)
	public bool ProduceRandomMana( int num, Vector3 pos, bool animation )
	{
		// Candidate element flags from the active jobs, in a fixed job order; each produced icon
		// picks one uniformly with `Random.Range(0, Count)`, whose upper bound is exclusive.
		List<ELEMENT_TYPE_FLAG> job_flags = new List<ELEMENT_TYPE_FLAG>();
		List<JOB_TYPE> active_jobs = BattleManager.Get().GetActiveJobList(false);
		if( active_jobs.Contains(JOB_TYPE.WARRIOR) ){
			job_flags.Add( Constants.ConvJobTypeToElementFlag(JOB_TYPE.WARRIOR) );
		}
		if( active_jobs.Contains(JOB_TYPE.ARCHERY) ){
			job_flags.Add( Constants.ConvJobTypeToElementFlag(JOB_TYPE.ARCHERY) );
		}
		if( active_jobs.Contains(JOB_TYPE.WIZARD) ){
			job_flags.Add( Constants.ConvJobTypeToElementFlag(JOB_TYPE.WIZARD) );
		}
		if( active_jobs.Contains(JOB_TYPE.HEALER) ){
			job_flags.Add( Constants.ConvJobTypeToElementFlag(JOB_TYPE.HEALER) );
		}
		if( active_jobs.Contains(JOB_TYPE.SHIELD) ){
			job_flags.Add( Constants.ConvJobTypeToElementFlag(JOB_TYPE.SHIELD) );
		}

		bool is_produced = false;
		for( int i=0; i<num; i++ )
		{
			bool is_produce_sub = AddMana( job_flags[Random.Range(0, job_flags.Count)], pos, animation );
			// True if at least one of the `num` attempts produced an icon, even if later ones
			// failed because the gauge filled.
			is_produced = is_produce_sub || is_produced;
		}
		return is_produced;
	}
	private bool AddMana( ELEMENT_TYPE_FLAG type, Vector3 pos2d, bool animate )
	{
		// 空きがあるかどうか
		int max = _isFilled.Length;
		// Fails without side effects when every slot is occupied.
		if( _manaList.Count >= max )
		{
			return false;
		}

		// 焚火は他に物が無い時だけのみ生成可能
		if( !ManaIcon.checkElementType(type,ELEMENT_TYPE.SCRAP) )
		{
			// Non-SCRAP elements must be in the battle's active mana list; SCRAP skips this check.
			List<ELEMENT_TYPE> active_mana = BattleManager.Get().GetActiveManaList(true);
			if( !ManaIcon.isManaContains( type, active_mana ) )
			{
				return false;
			}
		}

		// 生成
		ManaIcon icon = makeIcon( type, pos2d, animate );
		// Appended at the end, so its index has no filled flag and the next `Update` sends it to
		// its slot.
		_manaList.Add( icon );

		// 取得したマナの調査
		ManaAddUpdate(type);

		return true;
	}
	private bool AddManaForce( ELEMENT_TYPE_FLAG type, Vector3 pos2d, bool animate )
	{
		// 空きがあるかどうか
		int max = _isFilled.Length;
		// When full, evicts the oldest icon at index 0 to make room; clearing flag 0 makes the
		// next `Update` re-sort every slot.
		if( _manaList.Count >= max )
		{
			ManaIcon icon3 = _manaList[0];
			icon3.Erase2();
			_manaList.Remove( icon3 );
			_isFilled[0] = false;
		}

		// 生成
		ManaIcon icon = makeIcon( type, pos2d, animate );
		_manaList.Add( icon );

		// 取得したマナの調査
		ManaAddUpdate(type);

		return true;
	}
	void ManaAddUpdate( ELEMENT_TYPE_FLAG icon_type )
	{
		// Notifies the player manager of each added icon's element for ability checks.
		PlayerManager.Get().checkAbilityManaPower( icon_type );
	}

	public void ExecSpSkill()
	{
		ManaIcon icon = null;
		bool is_init = false;
		// Restarts the scan after every removal, because removal shifts later indices. The loop
		// ends after a full pass finds no active icon.
		while( !is_init )
		{
			is_init = true;
			for( int i=0;i<_manaList.Count; i++ )
			{
				icon = _manaList[i];
				if( icon.IsActive() )
				{
					_manaList.Remove( icon );
					icon.DestroyIcon();
					_isFilled[i] = false;
					is_init = false;
					break;
				}
			}
		}
	}

	public void ClearActiveEffect()
	{
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon icon = _manaList[i];
			icon.endManaAnimEffect();
			icon.SetActiveEffect( false );
		}
	}

	public void SetActiveEffect( CharaBehavior chara, ELEMENT_TYPE manaType, int manaNum )
	{
        int cost_cut = chara._param.GetAbilityManaCostCut();
		// Highlights at least one icon even when the cost cut exceeds the cost. For example, a
		// cost of 3 with a cut of 5 gives 1.
		int effect_num = Mathf.Max( 1, manaNum - cost_cut );
		// iconのflag番号でソートする
		for( int search_icon_num=1; search_icon_num<=6; search_icon_num++ )
		{
			for( int i=0; i<_manaList.Count; i++ )
			{
				ManaIcon icon = _manaList[i];
				int flag_num = icon.getManaFlagNum();
				if( flag_num == search_icon_num )
				{
					// Visits icons by flag number 1 to 6. The first `effect_num` icons of
					// `manaType` are switched on, and every other visited icon is switched off.
					// Icons with flag numbers outside 1 to 6 keep their state.
					if( (effect_num>0) && icon.isElementType(manaType) )
					{
						icon.SetActiveEffect( true );
						effect_num--;
					}
					else
					{
						icon.SetActiveEffect( false );
					}
				}
			}
		}
	}

	// アニメーションのクリアのみ
	public void ClearAnimEffect()
	{
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon icon = _manaList[i];
			icon.endManaAnimEffect();
		}
	}

	// アニメーションセットのみ
	public void setAnimEffect( List<skillParameter> holdmana_list )
	{
		for( int i=0; i<holdmana_list.Count; i++ )
		{
			skillParameter skill_param = holdmana_list[i];
			ABILITY_TYPE		ability		= skill_param.ability;
			switch( ability )
			{
			default:
				continue;
			case ABILITY_TYPE.HoldMana:
				int job_flag = skill_param.iParam0;
				int	ca_num =(int)skill_param.param0;
				// When param6 is 0 the OR animation runs; otherwise the AND variant runs.
				bool is_and = ( (int)skill_param.param6 == 0 );
				if( is_and ){
					isCurrentManaJob_or_animset( job_flag, ca_num );
				}else{
					isCurrentManaJob_and_animset( job_flag, ca_num );
				}
				break;
			}
		}
	}

	public bool IsExistEnoughMana( CharaBehavior chara )
	{
        BattleParam param = chara._param;
		int mana_num = param.skillCost;
        // A boss pattern's positive skill cost overrides the character's base skill cost.
        BattleBossPattern bp = bhExAttack.think_attack(param, true, false, false, true, true);
        if (bp != null)
        {
            if (bp.skillcost > 0)
            {
                mana_num = bp.skillcost;
            }
        }
		return IsExistEnoughMana( chara, Constants.GetJobMana( chara._param.jobType ), mana_num );
	}
	public bool IsExistEnoughMana( CharaBehavior chara,ELEMENT_TYPE manaType, int manaNum )
	{
		int		currentManaNum = 0;
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon icon = _manaList[i];
			if( icon.isElementType( manaType ) )
			{
				currentManaNum++;
			}
		}
        int cost_cut = chara._param.GetAbilityManaCostCut();
		// Same minimum-of-one rule as `SetActiveEffect`, so the check and the highlight agree on
		// the required count.
		manaNum = Mathf.Max( 1, manaNum - cost_cut );
		if( manaNum <= currentManaNum )
		{
			return true;
		}

		// 烈火特性持ちは火がなければ何でもいい
		int firecount = GetCurrnetJobManaNum();
		// Fallback: with no RED, BLUE, GREEN, YELLOW or PURPLE icons held, a character with the
		// ExtraResourse ability and `ExecExtraResourse` at 0 passes if its ability list has any
		// non-null entry.
		if( firecount == 0 && 
			chara._param.haveAbility(ABILITY_TYPE.ExtraResourse) && 
			chara._param.ExecExtraResourse == 0 
		)
		{
			List<skillParameter> skill_list = chara._param.GetAbilityList(ABILITY_TYPE.ExtraResourse);
 			for( int i=0; i<skill_list.Count; i++ )
			{
				skillParameter skill_param = skill_list[i];
				if ( skill_param != null )
				{
				    return true;
				}
			}
		}
		return false;
	}

	void SortIcons( int lastIndex )
	{
        int license = _manaList.Count;
        float time = 0.0f;
		// Reassigns every slot from `lastIndex` up. Occupied indices move to their slot and are
		// marked filled, and higher indices are marked empty.
		for( int i=lastIndex; i<_isFilled.Length; i++ )
		{
			if( i<license )
			{
				ManaIcon icon = _manaList[i];
				icon.MoveTo( _manaPos[i], i, time );
				_isFilled[i]=true;
				if( icon.IsMoveAnim() ){
					// Only icons that report a move animation add 0.3 s of delay, so moving icons
					// arrive one after another. For example, three moving icons start at 0, 0.3
					// and 0.6 s.
					time+=0.3f;
				}
			}
			else
			{
				_isFilled[i]=false;
			}
		}

        // マナアイコンが追加されたので、共鳴チェック
        PanelCharaInfo chara_info = InterfaceManager.Get().GetCharaInfo();
        // Ability checks and SP highlights run only while the character info panel is shown.
        if (chara_info.IsPanelIn())
        {
            chara_info.checkManaAbility(this);

            // 警告スキルを決めるため、強制的にSPの火の数を調べる
            ELEMENT_TYPE chara_mana_type = chara_info.GetSpSkillMana();
            int chara_mana_num = chara_info.GetSpSkillManaNum();
            CharaBehavior cb = chara_info.GetCurrentChara();
            // The SP skill's icons are highlighted only when enough mana is held; otherwise
            // existing highlights are left unchanged.
            if (IsExistEnoughMana(cb, chara_mana_type, chara_mana_num))
            {
                SetActiveEffect(cb, chara_mana_type, chara_mana_num);
            }
        }
	}

	// マナリストの更新
	public void	RefreshManaList()
	{
		List<ELEMENT_TYPE> active_mana = BattleManager.Get().GetActiveManaList(true);
		// Iterates backward so removing an entry does not skip the next one. Each removal clears
		// that index's flag, so slots repack on the next `Update`.
		for( int i=_manaList.Count-1; i>=0; i-- )
		{
			if( !ManaIcon.isManaContains( _manaList[i].GetElementTypeFlag(), active_mana ) )
			{
				_manaList[i].DestroyIcon();
				_manaList.Remove( _manaList[i] );
				_isFilled[i] = false;
			}
		}
	}

	public void	RefreshManaList( ELEMENT_TYPE mana_type )
	{
		List<ELEMENT_TYPE> active_mana = BattleManager.Get().GetActiveManaList(true);
		// SCRAP is added to the allowed set so scrap icons survive this pruning.
		active_mana.Add(ELEMENT_TYPE.SCRAP);
		// Pruning happens only when `mana_type` is not allowed; otherwise the list is untouched.
		if( !active_mana.Contains( mana_type ) ) {
			for( int i=_manaList.Count-1; i>=0; i-- )
			{
				ManaIcon	mana = _manaList[i];
				if( !ManaIcon.isManaContains( mana.GetElementTypeFlag(), active_mana ) )
				{
					mana.DestroyIcon();
					_manaList.Remove( mana );
					_isFilled[i] = false;
				}
			}
		}
	}

	// スクラップ変換
	public void	ConvertScrapMana( int job_flag, int convNum, CharaBehavior chara, Vector3 pos )
	{
		for( int i=0; i<convNum; i++ )
		{
			// Each call converts at most one scrap icon, so fewer than `convNum` conversions occur
			// when scrap runs out.
			ConvertScrapMana( job_flag, chara, pos );
		}
	}
	public void	ConvertScrapMana( int job_flag, CharaBehavior chara, Vector3 pos )
	{
		int ele_type_scrap = (int)ELEMENT_TYPE_FLAG.SCRAP;
		// The job flag is mapped to the element flag of the replacement icon.
		int	ele_type_job = Constants.ConvJobFlagToElementFlag( job_flag );
        Vector3 guiPos = CameraManager.Get().GetPositionWorldToGui(pos);
		guiPos.z = _defaultPos.z;
		for( int i=0; i<_manaList.Count; i++ )
		{
			ManaIcon mana = _manaList[i];
			
            ELEMENT_TYPE_FLAG elem_type1 = mana.GetElementTypeFlag();
			int	elem_type = (int)elem_type1;
			if( ( ele_type_scrap & elem_type ) != 0 )
			{
				// Sends the first scrap icon toward the character and takes it out of the list.
				// This frees a slot, so the following `AddMana` is not refused for being full,
				// though it can still fail the active-element check.
				mana.MoveToChara( chara );
				_manaList.Remove( mana );
				_isFilled[i] = false;
				AddMana( (ELEMENT_TYPE_FLAG)ele_type_job, guiPos, true );
				break;
			}
		}
	}
	// スクラップ削除
	public void	RemoveScrapMana()
	{
		int ele_type_scrap = (int)ELEMENT_TYPE_FLAG.SCRAP;
		// Backward iteration keeps indices valid while every scrap icon is destroyed and removed.
		for( int i=_manaList.Count-1; i>=0; i-- )
		{
			ManaIcon mana = _manaList[i];
            ELEMENT_TYPE_FLAG elem_type1 = mana.GetElementTypeFlag();
			int	elem_type = (int)elem_type1;
			if( ( ele_type_scrap & elem_type ) != 0 )
			{
				mana.DestroyIcon();
				_manaList.Remove( mana );
				_isFilled[i] = false;
			}
		}
	}
}
