using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;


public class BattleDataManager : ScriptableObject {
	// The kind of battle field (daBattle.field_type): the map's own, or a field of its own scene.
	public enum BATTLE_FILE_TYPE { MAP, FIELD }


	//***************************************************
	static int	_enesetID;

	static int	_startWave;
	static public int startWave {
		get {
			return _startWave;
		}
		set {
			_startWave = value;
		}
	}
	public struct EnemyInfoNative {
		public int        eneid;	//0:未定義だったっす
		public int        wait;	//登場までに待たせるフレーム数
		public int        px;	//生成位置X
		public int        pz;	//生成位置Z
		public int        advent;	//0:異世界から出撃　1:ダンジョンから出撃　元はbool
		public int        hp;
		public int        attack;
		public int        hpCrnt;
		public int        hpMax;
		public int        enemyIdx;
		public int        treasure;	//TreasureType
		public float		m_spd;
		public float		atk_spd;

        public int skill0;
        public int skill1;
        public int skill2;
        public int skill3;
        public int generateIdx;
		public int warningInfo;	//0=false 3=true

		public void FromObject( EnemyInfo info )
		{
		eneid =		info.eneid;	//0:未定義だったっす
		wait =		info.wait;	//登場までに待たせるフレーム数
		px =		info.px;	//生成位置X
		pz =		info.pz;	//生成位置Z
		advent =	info.advent;	//0:異世界から出撃　1:ダンジョンから出撃　元はbool
		hp =		info.hp;
		attack =	info.attack;
		hpCrnt =	info.hpCrnt;
		hpMax =		info.hpMax;
		enemyIdx =	info.enemyIdx;
		treasure	= (int)(info.treasure);	//TreasureType
		m_spd		= info.m_spd;
		atk_spd		= info.atk_spd;

        skill0 = info.skill0;
        skill1 = info.skill1;
        skill2 = info.skill2;
        skill3 = info.skill3;
        generateIdx = info.generateIdx;
		warningInfo = info.warningInfo;
		}
	}
	public struct EnesetListNative {
		public int		seq;	//0:未定義だったっす
		public int		boss;
		public System.IntPtr enemy;
		public int	enemy_num;
	}

	public class EnemyInfoS {

		MemShuffle.ParamS_int	_eneid	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_wait	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_px		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_pz		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_advent	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_hp		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_attack		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_hpCrnt		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_hpMax		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_enemyIdx		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_treasure	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_float	_m_spd		= new MemShuffle.ParamS_float(0);
		MemShuffle.ParamS_float	_atk_spd		= new MemShuffle.ParamS_float(0);
		MemShuffle.ParamS_int	_skill0	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_skill1	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_skill2	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_skill3	= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_generateIdx		= new MemShuffle.ParamS_int(0);
		MemShuffle.ParamS_int	_warningInfo		= new MemShuffle.ParamS_int(0);


		//固定モードなら変数に値(値渡し)、シャッフルモードならポインタ経由(参照渡し)で値を返してる。しかもジェネリクスで。

		public int			eneid		{ get{ return _eneid.Value; }set{ _eneid.Value = value; } }	//0:未定義だったっす
		public int			wait		{ get{ return _wait.Value; }set{ _wait.Value = value; } }	//登場までに待たせるフレーム数
		public int			px			{ get{ return _px.Value; }set{ _px.Value = value; } }	//生成位置X
		public int			pz			{ get{ return _pz.Value; }set{ _pz.Value = value; } }	//生成位置Z
		public int			advent		{ get{ return _advent.Value; }set{ _advent.Value = value; } }	//true:異世界から出撃　false:ダンジョンから出撃　元はbool
		public int			hp			{ get{ return _hp.Value; }set{ _hp.Value = value; } }
		public int			attack		{ get{ return _attack.Value; }set{ _attack.Value = value; } }
		public int			hpCrnt		{ get{ return _hpCrnt.Value; }set{ _hpCrnt.Value = value; } }
		public int			hpMax		{ get{ return _hpMax.Value; }set{ _hpMax.Value = value; } }
		public int			enemyIdx		{ get{ return _enemyIdx.Value; }set{ _enemyIdx.Value = value; } }
		public TreasureType		treasure	{ get{ return (TreasureType)_treasure.Value; }set{ _treasure.Value = (int)value; } }	//TreasureType
		public float		m_spd		{ get{ return _m_spd.Value; }set{ _m_spd.Value = value; } }
		public float		atk_spd		{ get{ return _atk_spd != null ? _atk_spd.Value: 0;}set{
			if( value == 0 ){	_atk_spd = null;	}	//0ならばnull
			else{
				if( _atk_spd != null ){	_atk_spd.Value = value;	}	//値があるなら
				else{	if( _atk_spd == null ){	_atk_spd		= new MemShuffle.ParamS_float(value);	}	}	//nullなので新規作成
			}
		}}
		public int					skill0		{ get{ return _skill0 != null ? _skill0.Value: 0;}set{
			if( value == 0 ){	_skill0 = null;	}	//0ならばnull
			else{
				if( _skill0 != null ){	_skill0.Value = value;	}	//値があるなら
				else{	if( _skill0 == null ){	_skill0		= new MemShuffle.ParamS_int(value);	}	}	//nullなので新規作成
			}
		}}
		public int					skill1		{ get{ return _skill1 != null ? _skill1.Value: 0;}set{
			if( value == 0 ){	_skill1 = null;	}	//0ならばnull
			else{
				if( _skill1 != null ){	_skill1.Value = value;	}	//値があるなら
				else{	if( _skill1 == null ){	_skill1		= new MemShuffle.ParamS_int(value);	}	}	//nullなので新規作成
			}
		}}
		public int					skill2		{ get{ return _skill2 != null ? _skill2.Value: 0;}set{
			if( value == 0 ){	_skill2 = null;	}	//0ならばnull
			else{
				if( _skill2 != null ){	_skill2.Value = value;	}	//値があるなら
				else{	if( _skill2 == null ){	_skill2		= new MemShuffle.ParamS_int(value);	}	}	//nullなので新規作成
			}
		}}
		public int					skill3		{ get{ return _skill3 != null ? _skill3.Value: 0;}set{
			if( value == 0 ){	_skill3 = null;	}	//0ならばnull
			else{
				if( _skill3 != null ){	_skill3.Value = value;	}	//値があるなら
				else{	if( _skill3 == null ){	_skill3		= new MemShuffle.ParamS_int(value);	}	}	//nullなので新規作成
			}
		}}
        public int generateIdx { get { return _generateIdx.Value; } set { _generateIdx.Value = value; } }
		public bool warningInfo { get { return _warningInfo.Value != 0 ? true : false; } set { _warningInfo.Value = value ? 3 : 0; } }

		public void FromObject( EnemyInfo info )
		{
			eneid	= info.eneid;	//0:未定義だったっす
			wait	= info.wait	;	//登場までに待たせるフレーム数
			px	= info.px	;	//生成位置X
			pz	= info.pz	;	//生成位置Z
			advent	= info.advent;	//true:異世界から出撃　false:ダンジョンから出撃　元はbool
			hp	= info.hp;
			attack	= info.attack;
			hpCrnt	= info.hpCrnt;
			hpMax	= info.hpMax	;
			enemyIdx	= info.enemyIdx	;
			treasure	= info.treasure;	//TreasureType
			m_spd	= info.m_spd		;
			atk_spd	= info.atk_spd		;
			skill0	= info.skill0		;
			skill1	= info.skill1		;
			skill2	= info.skill2		;
			skill3	= info.skill3		;
            generateIdx = info.generateIdx;
			warningInfo		= info.warningInfo == 0 ? false : true;

		}


		public EnemyInfo makeEnemyInfo()
		{
			EnemyInfo	ret = new EnemyInfo();

			ret.eneid	=	eneid;
			ret.wait	=	wait;
			ret.px	=	px;
			ret.pz	=	pz;
			ret.advent	=	advent;
			ret.hp	=	hp;
			ret.attack	=	attack;
			ret.hpCrnt	=	hpCrnt;
			ret.hpMax	=	hpMax;
			ret.enemyIdx	=	enemyIdx;
			ret.treasure	=	treasure;
			ret.m_spd	=	m_spd;
			ret.atk_spd	=	atk_spd;
			ret.skill0	=	skill0;
			ret.skill1	=	skill1;
			ret.skill2	=	skill2;
			ret.skill3	=	skill3;
            ret.generateIdx = generateIdx;
            ret.warningInfo = warningInfo ? 1 : 0;
			
			return ret;

		}
	}

	public class EnesetListS
	{
		public	EnemyInfoS[]	enemy;
		
		MemShuffle.ParamS_int	_seq	= new MemShuffle.ParamS_int(0);	
		MemShuffle.ParamS_int	_boss	= new MemShuffle.ParamS_int(0);	

		public int seq { get { return _seq.Value; } set { _seq.Value = value; } }	//0:未定義だったっす
		public bool boss { get { return _boss.Value != 0 ? true : false; } set { _boss.Value = value ? 2 : 0; } }

		public void FromObject( EnesetList eneset )
		{
			seq	= eneset.seq;    //0:未定義だったっす
			boss	= eneset.boss;

			if( eneset.enemy != null && eneset.enemy.Length > 0 )
			{
				int	arrayLength = eneset.enemy.Length;
				enemy	= new EnemyInfoS[arrayLength];

				for( int j = 0; j < eneset.enemy.Length; ++j )
				{
					EnemyInfo	info = eneset.enemy[j];
					enemy[j] = new EnemyInfoS();
					enemy[j].FromObject( info );
				}
			}
		}
	}

	static EnesetListS[] _enesetList = null;

	static List<int> _initialMainCharaList = null;	//CharacterParamTableとかName.csで番号を参照するために、主力キャラと仲間キャラの並びが固定になってる。

	public static void CheckDefaultMain()
	{
		if( _initialMainCharaList == null ){
			_initialMainCharaList = new List<int>(4);
			_initialMainCharaList.Add(1);	//	CharaID_YuShaSword = 1,
			_initialMainCharaList.Add(2);	//	CharaID_YuShaLance = 2,
			_initialMainCharaList.Add(3);	//	CharaID_YuShaAxe = 3,
			_initialMainCharaList.Add(4);	//	CharaID_YuShaWand = 4,
		}
	}
	public static void CheckDefaultSub()
	{
		if( _initialSubCharaList == null ){
			_initialSubCharaList = new List<int>(4);
			_initialSubCharaList.Add(5);	//	CharaID_YuShaSpirit = 5,
			_initialSubCharaList.Add(6);	//	CharaID_YuShaPet = 6,
			_initialSubCharaList.Add(7);	//	CharaID_Witch = 7,
			_initialSubCharaList.Add(8);	//	CharaID_YuShaRain = 8,
			 
		}
	}

	public static void SetEnemyList( int enesetID, EnesetList[] list ){
#if BTLOG
		Debug.Log("BattleDataManager:SetEnemyList:enesetID[" + enesetID + "]");
#endif
		_enesetID = enesetID;

		int	arrayLength = list.Length;
		_enesetList = new EnesetListS[arrayLength];

		for( int j = 0; j < list.Length; ++j )
		{
			EnesetList	eneset = list[j];
			_enesetList[j] = new EnesetListS();
			_enesetList[j].FromObject( eneset );
		}

		InitializeEnesetArray(list);
#if BTLOG
		for( int i = 0; i < list.Length; ++i )
		{
			EnesetList	eneset = list[i];
  			Debug.Log("BattleDataManager:SetEnemyList:seq[" + eneset.seq + "] enemynum[" + eneset.enemy.Length + "]");
		}
#endif
		_startWave = 0;
	}

	static void InitializeEnesetArray(EnesetList[] array)
	{
		// ハンドルを開放するためのリスト
		List<GCHandle> handleList = new List<GCHandle>();

		// enesetlist 分の EnesetListNative のポインタ
		IntPtr[] enesetlist = new IntPtr[array.Length];

		for (int i = 0; i < array.Length; ++i)
		{
			EnesetList enesetlist_cs = array[i];

			// enesetlist の構造体
			EnesetListNative enesetlist_native = new EnesetListNative();
			enesetlist_native.seq = enesetlist_cs.seq;
			enesetlist_native.boss = enesetlist_cs.boss == true ? 1 : 0;

			// enemylist 分の EnemyInfoNative のポインタ
			int enemyNum = enesetlist_cs.enemy != null ? enesetlist_cs.enemy.Length : 0;
			IntPtr[] enemylist = new IntPtr[enemyNum];

			// enesetlist 毎の enemylist のポインタ
			for (int j = 0; j < enemyNum; ++j)
			{
				// enemylist の構造体
				EnemyInfoNative enemylist_native = new EnemyInfoNative();
				enemylist_native.FromObject(enesetlist_cs.enemy[j]);

				GCHandle handle_En = GCHandle.Alloc(enemylist_native, GCHandleType.Pinned);
				handleList.Add(handle_En);
				IntPtr hEn = handle_En.AddrOfPinnedObject();

				enemylist[j] = hEn;
			}

			GCHandle handle_Eni = GCHandle.Alloc(enemylist, GCHandleType.Pinned);
			handleList.Add(handle_Eni);
			IntPtr hEni = handle_Eni.AddrOfPinnedObject();

			enesetlist_native.enemy = hEni;
			enesetlist_native.enemy_num = enemyNum;

			GCHandle handle_Enes = GCHandle.Alloc(enesetlist_native, GCHandleType.Pinned);
			handleList.Add(handle_Enes);
			IntPtr hEnes = handle_Enes.AddrOfPinnedObject();

			enesetlist[i] = hEnes;
		}

		GCHandle handle = GCHandle.Alloc(enesetlist, GCHandleType.Pinned);
		IntPtr h = handle.AddrOfPinnedObject();

		NativePlugin.InitializeEnesetData(h, array.Length);

		// 解放
		handle.Free();

		for (int i = 0; i < handleList.Count; i++)
		{
			handleList[i].Free();
		}

	}

	public static EnesetListS[] GetEnemyList(){
		return _enesetList;
	}


	public static void SetInitialMainChara( int[] charaList, int size )
	{
		if( _initialMainCharaList == null )
			_initialMainCharaList = new List<int>(4);

		_initialMainCharaList.Clear();

		for( int i = 0; i < size; ++ i )
		{
			_initialMainCharaList.Add( charaList[i] );
		}
	}

	public static int GetInitialMainCharaNum()
	{
        if (_initialMainCharaList == null)
        {
            return 0;
        }
        return _initialMainCharaList.Count;
	}

	public static int GetInitialMainChara( int index )
	{
		if( _initialMainCharaList == null || index < 0 || index >= _initialMainCharaList.Count )
		{
			CheckDefaultMain();
			return 0;
		}

		return _initialMainCharaList[index];
	}

	public static int[] GetInitialMainCharaList()
	{
		CheckDefaultMain();
		return _initialMainCharaList.ToArray();
	}

	public void AddMainChara( int id )
	{
		if( _initialMainCharaList == null )
		{
			_initialMainCharaList = new List<int>();
		}
		_initialMainCharaList.Add( id );
	}
	public void RemoveMainChara( int id )
	{
		if( _initialMainCharaList == null )
		{
			return;
		}
		_initialMainCharaList.Remove( id );
	}
	public static bool IsMainCharacter( int id )
	{
		if( _initialMainCharaList == null )
		{
			return false;
		}
		foreach( int xid in _initialMainCharaList )
		{
			if( xid == id )
				return true;
		}
		return false;
	}

	//**********************************************

	static List<int> _initialSubCharaList = null;	//プレイヤーの装備品の変更に影響せずに取ってくる時用。初期化直後の数値を覚えておく必要がある。

	public static void SetInitialSubChara( int[] charaList, int size )
	{
		if( _initialSubCharaList == null )
			_initialSubCharaList = new List<int>(4);

		_initialSubCharaList.Clear();

		for( int i = 0; i < size; ++ i )
		{
			_initialSubCharaList.Add( charaList[i] );
		}
	}

	public static int GetInitialSubCharaNum()
	{
        if (_initialSubCharaList == null)
        {
            return 0;
        }
        return _initialSubCharaList.Count;
	}

	public static int GetInitialSubChara( int index )
	{
		if( _initialSubCharaList == null || index < 0 || index >= _initialSubCharaList.Count )
		{
			CheckDefaultSub();
			return 0;
		}
		return _initialSubCharaList[index];
	}

	public static int[] GetInitialSubCharaList()
	{
		CheckDefaultSub();
		return _initialSubCharaList.ToArray();
	}

	public void AddSubChara( int id )
	{
		if( _initialSubCharaList == null )
			_initialSubCharaList = new List<int>(4);

		_initialSubCharaList.Add( id );
	}

	public void RemoveSubChara( int id )
	{
		if( _initialSubCharaList == null )
		{
			return;
		}
		_initialSubCharaList.Remove( id );
	}

	public static bool IsSubCharacter( int id )
	{
		if( _initialSubCharaList == null )
		{
			return false;
		}
		foreach( int xid in _initialSubCharaList )
		{
			if( xid == id )
				return true;
		}
		return false;
	}

	//**********************************************

}
