/*
 * Holds raid boss state on the client: the server's boss list, the boss being fought with its soul
 * spend, the player's owned boss, and pending rewards. RaidInfo decides for each boss whether it
 * is angry, whether a given user attacked it and whether it can be dropped. daRaid combines those
 * checks across raidEventList and allows list refreshes only 30 seconds after the time stored by
 * SetListUpdateTime.
 */
using System.Collections.Generic;

#region CLASS BossParam
public class BossParam
{
	public string name;
	public int lv;
	public int hp;
	public int hpMax;
	public int boss_eneid;
	public int strength;
	public bool anger_flg;
}
#endregion

#region CLASS RaidAttacker
public class RaidAttacker
{
	public int uid;
	public string name;
	public int damage;
	public int combo_cnt;
}
#endregion

#region CLASS RaidRecord

public class RaidRecord
{
	public string title;
	public string result;
	public string defeatBonus;
}

#endregion

#region CLASS RaidInfo
public class RaidInfo
{
	public int boss_id;
	public int discoverer;
	public string discoverer_name;
	public string boss_comment;
	public BossParam boss_param;
	public RaidAttacker[] attacker;
	/// <summary>
	/// Compared with DataManager.getServerTime; the boss is open while this value is still ahead of
	/// server time.
	/// </summary>
	public int validtime;
	public bool own;
	public bool smashed;
	public int combo_num;
	public int anger_preset_mana_num;
	public int anger_strength;
	
	/// <summary>
	/// 初期化
	/// </summary>
	public RaidInfo()
	{
		boss_id = 0;
		discoverer = 0;
		discoverer_name = string.Empty;
		boss_comment = string.Empty;
		
		validtime = 0;
		own = false;
		smashed = false;
		combo_num = 0;
		anger_preset_mana_num = 0;
		anger_strength = 0;
	}
	
	/// <summary>
	/// このボスのデータが怒りボーナスの対象になるかチェックする
	/// </summary>
	/// <returns></returns>
	public bool isAnger()
	{
		if(boss_param == null){ return false; }
		
		return boss_param.anger_flg;
	}
	
	/// <summary>
	/// True when any non-null attacker entry carries the given uid; a null attacker array means
	/// nobody took part.
	/// </summary>
	public bool isParticipate(int uid) {
		if(attacker == null) {
			return false;
		}
		
		for(int i = 0; i < attacker.Length; i++) {
			RaidAttacker atk = attacker[i];
			if(atk != null) {
				if(atk.uid == uid) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// ボスの削除チェック
	/// </summary>
	/// <returns></returns>
	public bool isRemovable() {
		// An owned boss is never removable. Other bosses the player has not attacked go once they
		// expire or are smashed. Bosses the player attacked go only when they expire without being
		// smashed.
		if(own == false) {
			if(!isParticipate(DataManager.session.uid)) {
				if(this.validtime < DataManager.getServerTime() || this.smashed) {
					return true;
				}
			} else {
				if(this.validtime < DataManager.getServerTime() && !this.smashed) {
					return true;
				}
			}
		}
		
		return false;
	}
}

#endregion

#region CLASS RaidDefeatInfo

public class RaidDefeatInfo
{
	public int smash;
	public int next;
	public ItemDetail next_reward;
	
	/// <summary>
	/// 初期化
	/// </summary>
	public RaidDefeatInfo()
	{
		smash = 0;
		next = 0;
	}
}

#endregion

#region CLASS RaidClientData

public class RaidClientData
{
	public int last_combo_num;
	public int last_present_mana_cnt;
	public int last_anger_strength;
	public RaidInfo  coopRaidInfo;
	public int angerBossDamage;			//怒り発動第二段階からのボスへのダメージ量
	public int listUpdateTime;			//bossリストのアップデート時間
}

#endregion

/// <summary>
/// レイドボスデータ
/// </summary>
public class daRaid
{
	public bool listEnable;
	public RaidInfo[] raidEventList;
	public RaidInfo execCurrent;
	public RaidRecord record;
	public RaidDefeatInfo defeatInfo;
	public int usingSoul;
	public int numBoss;
	public bool useSuperSoul;
	public int ownedBossID;
	public int ownedBossLV;
	public bool ownedBossAnger;
	public ItemDetail[] _coopRaidReward;
	public RaidClientData clientData;
	/// <summary>
	/// Measured in seconds against server time.
	/// </summary>
	readonly int PERMIT_LIST_UPDATE_TIME = 30;	//リスト更新許可経過時間(秒)
	private bool _newOwnedBoss;			//新しいボスが所有したらtrue	
	#region CTOR & INITIALIZE
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public daRaid()
	{
		// The constructor does not call ClearProgress, so ownedBossID stays 0 rather than -1 until
		// ClearProgress runs.
		clientData = new RaidClientData();
	}
	
	/// <summary>
	/// ゲームに関わる情報をクリアする
	/// つまりリトライもクリアしちゃう
	/// </summary>
	public void ClearProgress()
	{
		listEnable = false;
		raidEventList = null;
		execCurrent = null;
		record = null;
		defeatInfo = null;
		usingSoul = 0;
		useSuperSoul = false;
		ownedBossID = -1;
		ownedBossLV = -1;
		ownedBossAnger = false;
		_newOwnedBoss = false;
	}
	#endregion CTOR & INITIALIZE

	/// <summary>
	/// クライアントに保管しているリスト更新時間の更新
	/// </summary>
	/// <param name="time"></param>
	public void SetListUpdateTime(int time)
	{
		if(this.clientData != null) {
			this.clientData.listUpdateTime = time;
		}
	}
	
	/// <summary>
	/// ボスリストを更新するか
	/// 一定時間で更新
	/// </summary>
	/// <returns></returns>
	public bool isNeedUpdateList()
	{
		if(this.clientData != null) {
			int now = DataManager.getServerTime();
			// Strictly greater: with a stored time of 1000, a refresh is allowed from 1031. A null
			// clientData never allows one.
			if(now > this.clientData.listUpdateTime + this.PERMIT_LIST_UPDATE_TIME) {
				return true;
			}
		}
		return false;
	}
	
	#region PUBLIC_METHOD
	/// <summary>
	/// 実行中の情報のみを削除する
	/// </summary>
	public void clearExecCurrent()
	{
		this.execCurrent = null;
		this.usingSoul = 0;
	}
	
	public void execRaidBoss(RaidInfo info, int soul)
	{
		this.execCurrent = info;
		this.usingSoul = soul;
	}
	
	/// <summary>
	/// 所持冬虫情報を更新する
	/// </summary>
	/// <param name="bossID">Boss I.</param>
	/// <param name="bossLV">Boss LV.</param>
	public void setOwnedBoss(int bossID, int bossLV, bool anger_flag)
	{
		// Raises the new-boss flag, which stays set until clearNewOwnedBossEffect resets it.
		this._newOwnedBoss = true;
		this.ownedBossID = bossID;
		this.ownedBossLV = bossLV;
		this.ownedBossAnger = anger_flag;
	}
	
	/// <summary>
	/// 発見した冬虫情報の取得
	/// </summary>
	/// <returns>The owned info.</returns>
	public RaidInfo GetOwnedInfo()
	{
		if(raidEventList == null){ return null; }
		for(int i = 0; i < raidEventList.Length; ++i){
			// Returns the first entry marked own.
			if(raidEventList[i].own){ return raidEventList[i]; }
		}
		return null;
	}
	
	/// <summary>
	/// レイドボスイベント情報を取得する
	/// </summary>
	/// <param name="bossID"></param>
	/// <returns></returns>
	public RaidInfo findRaidInfo(int bossID)
	{
		// Ids of 0 or below are rejected before the list is searched.
		if(bossID <= 0){ return null; }
		if(raidEventList == null){ return null; }
		
		foreach(RaidInfo info in raidEventList){
			if(info.boss_id == bossID){
				return info;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// 開放されていなければリストからRaidの情報を削除する
	/// </summary>
	/// <param name="_isOpen"></param>
	public bool changeOpenFlag(bool _isOpen) {
		bool preFlag = this.listEnable;
		
		// Opening always enables the list. Closing disables it only when the list is null or
		// empty, so bosses still listed keep it enabled.
		if(_isOpen) {
			this.listEnable = true;
		}
		else {
			if(this.raidEventList == null || this.raidEventList.Length == 0) {
				this.listEnable = false;
				this.raidEventList = null;
			}
		}
		
		// Reports whether listEnable changed; for example, false followed by an open returns true.
		return !(preFlag == this.listEnable);
	}
	
	/// <summary>
	/// 新しいボスを所有したか(タイトル画面から戻った時のウインドウ表示用)
	/// </summary>
	/// <returns>The owned boss flag.</returns>
	public bool hasNewOwnedBoss()
	{
		return _newOwnedBoss;
	}
	
	/// <summary>
	/// 新しいボスを所有した情報をクリアする
	/// </summary>
	public void clearNewOwnedBossEffect()
	{
		_newOwnedBoss = false;
	}
	
	/// <summary>
	/// 怒りウインドウを表示するかどうか
	/// </summary>
	/// <returns></returns>
	public bool isAngerBoss()
	{
		return this.ownedBossAnger;
	}
	#endregion PUBLIC_METHOD

	#region PUBLIC_PROPERTY
	/// <summary>
	/// レイドバトルか？
	/// </summary>
	public bool active {
		get {
			return raidEventList != null && raidEventList.Length > 0;
		}
	}
	
	public void removeRaidInfo(int bossID)
	{
		// raidEventListがnulになるのでとりあえず追加
		if(raidEventList == null){ return; }
		
		// Rebuilds the array without every entry matching bossID, so duplicates are removed too
		// and order is kept.
		List<RaidInfo> tmpRaidList = new List<RaidInfo>();
		foreach(RaidInfo info in raidEventList)
		{
			if(bossID != info.boss_id)
			{
				tmpRaidList.Add(info);
			}
		}
		
		raidEventList = tmpRaidList.ToArray();
	}
	
	/// <summary>
	/// 参加可能な冬虫夏草がいるかどうか
	/// </summary>
	public bool isEntriable {
		get {
			if(raidEventList == null) { return false; }
			foreach(RaidInfo info in raidEventList) {
				// True as soon as any boss's validtime is still later than server time.
				if(info.validtime > DataManager.getServerTime()) {
					return true;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// 調査ポイント報酬があるか
	/// </summary>
	/// <returns></returns>
	public bool hasCoopRaidReward()
	{
		if(this._coopRaidReward == null){ return false; }
		if(this._coopRaidReward.Length == 0){ return false; }
		return true;
	}	
	
	/// <summary>
	/// 調査ポイント報酬をクリアする
	/// </summary>
	public void clearCoopRaidReward(){
		this._coopRaidReward = null;
	}

	/// <summary>
	/// 怒っているボスか
	/// </summary>
	/// <returns></returns>
	public bool isCurrentBossAnger()
	{
		if(execCurrent == null){ return false; }
		return execCurrent.isAnger();
	}
	
	/// <summary>
	/// 全力攻撃か
	/// </summary>
	/// <returns></returns>
	public bool isFullPower()
	{
		if(execCurrent == null){ return false; }
		// Whether the attack counts as full power depends on anger: an angry boss needs usingSoul
		// 1, and any other boss needs 3.
		if(execCurrent.isAnger()){
			return usingSoul == 1;
		}
		else{
			return usingSoul == 3;
		}
	}
	#endregion PUBLIC_HELPER
	
	/// <summary>
	/// 消滅したボスが存在するかチェック
	/// </summary>
	/// <returns>true/false</returns>
	public bool isRemovable(){
		if(raidEventList == null){ return false; }
		
		// True when at least one listed boss meets RaidInfo.isRemovable.
		for(int i = 0; i < raidEventList.Length; i++) {
			RaidInfo info = raidEventList[i];
			if(info.isRemovable()) {
				return true;
			}
		}
		
		return false;
	}
}
