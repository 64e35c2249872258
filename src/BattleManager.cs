/*
 * Keeps one battle's state behind the static Get(): the sequence, battle time, speed and pause,
 * the character list and the lists of bombs, walls and other placed objects. GetDeltaTime turns
 * frame time into battle time, and bullets and damage floors tick on it, so pause and speed reach
 * them. Every character query filters _charaList through isMember, in list order; the TARGET_TYPE
 * overload maps a target value to a side and a sort. Motion event data is read in two steps:
 * loadCharaMotionEventData fills a request dictionary, which loadReqCharaMotionEventData then
 * loads and hands to a callback.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! バトル全体を管理するクラス
/*!
戦闘に出ているキャラ、弾・爆弾・壁などの配置物、戦闘時間とシーケンスを持ち、
キャラの検索(敵味方の一覧、範囲内、射線上、ターゲット種別による選択)を受け持つ。
*/
public class BattleManager : MonoBehaviour
{
	//! バトルのシーケンス
	public enum eBattleSeq
	{
		Init,		//!< 準備中
		Battle,		//!< 戦闘中
		Result,		//!< 決着後
	}

	//! 戦場の種類(daBattle.field_type の値)
	public enum eBattleFieldType
	{
		kBattle,		//!< 通常
		kBattle0508A,
		kBattle0508B,
		kBattle0508C,	//!< 味方が前方に並ぶ戦場
	}

	//! モーションイベントデータの読み込み要求
	public class MotionEventLoadRequestData
	{
		public string _motionName;		//!< モーション名("r_"～)
		public string _assetName;		//!< イベントデータのアセット名("el_"～)
	}

	const string MotionEventPath = "Bundle/MotionEvent";	//!< モーションイベントデータのバンドル

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only by the same object, so destroying an older
	/// manager after a newer one woke leaves the newer one reachable.
	/// </summary>
	static BattleManager _instance;

	public Transform Group_Chara;		//!< キャラの親
	public Transform Group_Bullet;		//!< 弾の親
	public Transform Group_Effect;		//!< エフェクトの親
	public Transform Group_Other;		//!< 爆弾や壁などの親

	public bool isNPCBattle;			//!< 助っ人がNPCのバトルか

	/// <summary>
	/// Starts at Init; battle time only grows once the sequence is set to Battle.
	/// </summary>
	eBattleSeq _battleSeq = eBattleSeq.Init;
	float _battleTime;
	/// <summary>
	/// Multiplies frame time in GetDeltaTime: at 2.0 a 0.016 s frame counts as 0.032 s.
	/// </summary>
	float _battleSpeed = 1.0f;
	bool _pause;

	/// <summary>
	/// Order matters: queries return characters in this order unless they sort, and FindHelper and
	/// GetBossLineDist take the first match.
	/// </summary>
	List<CharaBehavior> _charaList = new List<CharaBehavior>();
	List<BombThrowCtrl> _bombList = new List<BombThrowCtrl>();
	List<Transform> _wallList = new List<Transform>();
	List<MonoBehaviour> _firePointList = new List<MonoBehaviour>();
	List<MonoBehaviour> _echoAreaList = new List<MonoBehaviour>();
	List<MonoBehaviour> _contRemoveBulletList = new List<MonoBehaviour>();
	List<MonoBehaviour> _putMapWeaponList = new List<MonoBehaviour>();
	/// <summary>
	/// File names with no duplicates, filled by addAssetBundleLoadEffect.
	/// </summary>
	List<string> _assetBundleLoadEffectList = new List<string>();

	string _resultCharacter;
	string _resultMessage;

	int _missionMaxChain;
	int _missionDamage;
	int _missionSkillCount;
	int _missionSkillPatternCount;

	public static BattleManager Get()
	{
		return _instance;
	}

	//! ポーズ中は0、それ以外はバトル速度を掛けた経過時間
	public static float GetDeltaTime()
	{
		// With no manager alive, plain frame time is returned, so callers outside a battle still
		// advance.
		if (_instance == null) {
			return Time.deltaTime;
		}
		// Pause wins over speed: every timer running on battle time stops while it is set.
		if (_instance._pause) {
			return 0.0f;
		}
		return Time.deltaTime * _instance._battleSpeed;
	}

	void Awake()
	{
		_instance = this;
		// A parent assigned in the inspector is kept; otherwise a child object with that name is
		// made under this one.
		Group_Chara = makeGroup(Group_Chara, "Group_Chara");
		Group_Bullet = makeGroup(Group_Bullet, "Group_Bullet");
		Group_Effect = makeGroup(Group_Effect, "Group_Effect");
		Group_Other = makeGroup(Group_Other, "Group_Other");
	}

	Transform makeGroup(Transform group, string name)
	{
		if (group != null) {
			return group;
		}
		GameObject obj = new GameObject(name);
		obj.transform.parent = transform;
		return obj.transform;
	}

	void OnDestroy()
	{
		if (_instance == this) {
			_instance = null;
		}
	}

	void Update()
	{
		// Time counts only during Battle and uses the paused, speed-scaled delta, so it measures
		// battle time rather than wall time.
		if (_battleSeq == eBattleSeq.Battle) {
			_battleTime += GetDeltaTime();
		}
	}

	//! ----- シーケンス・時間 -----

	public eBattleSeq GetBattleSequence()
	{
		return _battleSeq;
	}

	public void SetBattleSequence(eBattleSeq seq)
	{
		_battleSeq = seq;
	}

	public float GetBattleTime()
	{
		return _battleTime;
	}

	public float GetBattleSpeed()
	{
		return _battleSpeed;
	}

	public void SetBattleSpeed(float speed)
	{
		_battleSpeed = speed;
	}

	public bool IsPause()
	{
		return _pause;
	}

	public void SetPause(bool pause)
	{
		_pause = pause;
	}

	//! ----- バトルの種類 -----

	public bool isMainQuest
	{
		get { return DataManager.battle.getBattleMode() == BattleMode.Quest; }
	}

	//! 怒りルールのあるレイドボス戦か
	public bool isAngerRaid
	{
		get {
			daBattleRule rule = DataManager.battle.rule;
			// The null check on rule keeps a raid without rule data from counting as an anger
			// raid; anger_strength must also be above zero.
			return DataManager.battle.getBattleMode() == BattleMode.RaidBoss && rule != null && rule.anger_strength > 0.0f;
		}
	}

	//! 結果画面のフレンド申請で、録画を止めるまで待つ必要があるか
	public bool IsWaitReqFriend()
	{
		return DataManager.record.isStarted == true && DataManager.record.isCanceled == false;
	}

	//! 結果画面で話すキャラとセリフ
	public void setResultCharacter(string image, string message)
	{
		_resultCharacter = image;
		_resultMessage = message;
	}

	//! ----- キャラ -----

	public void addCharaBehavior(CharaBehavior chara, bool front)
	{
		// A character already listed keeps its place; front puts a new one at the head so it is
		// met first in every query.
		if (_charaList.Contains(chara)) {
			return;
		}
		if (front) {
			_charaList.Insert(0, chara);
		} else {
			_charaList.Add(chara);
		}
	}

	public void deleteCharaBehavior(CharaBehavior chara, bool destroy)
	{
		_charaList.Remove(chara);
		// Removal from the list happens either way; destroy only takes down the GameObject of a
		// non-null character.
		if (destroy && chara != null) {
			Object.Destroy(chara.gameObject);
		}
	}

	static bool isTypeMatch(CharaBehavior chara, eCharaType type)
	{
		// ALL matches every side.
		return type == eCharaType.ALL || chara._type == type;
	}

	//! 生存・状態で絞ったメンバー。bStone:ガード固め中も含める bSkipStop:停止中を除く bSkipSleep:ダウン中を除く
	bool isMember(CharaBehavior chara, eCharaType type, bool IsAlive, bool bStone, bool bSkipStop, bool bSkipSleep)
	{
		// Checks run in order: null and side, then alive, then status. A character without a
		// CharaStatus passes all three status filters.
		if (chara == null || !isTypeMatch(chara, type)) {
			return false;
		}
		if (IsAlive && !chara.IsAlive()) {
			return false;
		}
		CharaStatus status = chara._charaStatus;
		if (status != null) {
			// bStone false leaves out characters in steel guard; true keeps them.
			if (!bStone && status.isSteelGuard()) {
				return false;
			}
			if (bSkipStop && status.isStop()) {
				return false;
			}
			if (bSkipSleep && status.isDown()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Defaults: living only, steel guard left out, stopped and down characters kept.
	/// </summary>
	public List<CharaBehavior> GetMemberList(eCharaType type, bool IsAlive = true, bool bStone = false, bool bSkipStop = false, bool bSkipSleep = false)
	{
		List<CharaBehavior> list = new List<CharaBehavior>();
		GetMemberList(list, type, IsAlive, bStone, bSkipStop, bSkipSleep);
		return list;
	}

	public void GetMemberList(List<CharaBehavior> list, eCharaType type, bool IsAlive, bool bStone, bool bSkipStop, bool bSkipSleep)
	{
		// The list is cleared first, so a reused buffer holds only this call's result.
		list.Clear();
		for (int i = 0; i < _charaList.Count; i++) {
			if (isMember(_charaList[i], type, IsAlive, bStone, bSkipStop, bSkipSleep)) {
				list.Add(_charaList[i]);
			}
		}
	}

	/// <summary>
	/// Same filter as GetMemberList, counting without building a list.
	/// </summary>
	public int GetMemberCount(eCharaType type, bool IsAlive, bool bStone, bool bSkipStop, bool bSkipSleep)
	{
		int count = 0;
		for (int i = 0; i < _charaList.Count; i++) {
			if (isMember(_charaList[i], type, IsAlive, bStone, bSkipStop, bSkipSleep)) {
				count++;
			}
		}
		return count;
	}

	//! 生死を問わず全キャラ
	public List<CharaBehavior> GetAllCharaList(eCharaType type = eCharaType.ALL)
	{
		List<CharaBehavior> list = new List<CharaBehavior>();
		for (int i = 0; i < _charaList.Count; i++) {
			// No alive or status test: dead and guarding characters are included, nulls are not.
			if (_charaList[i] != null && isTypeMatch(_charaList[i], type)) {
				list.Add(_charaList[i]);
			}
		}
		return list;
	}

	//! ターゲット種別で選んだメンバー
	/*!
	TARGET_TYPE は16個ずつの4ブロック: 無印は chara_type 側、p は味方(PLAYER)、o は chara_type の相手側、a は両方。
	ブロック内の並びで並べ替え、GROUP_ALL系(範囲指定)のときだけ isGroup が true になる。
	list を渡すとそこに詰めて返す。
	*/
	public List<CharaBehavior> GetMemberList(eCharaType chara_type, TARGET_TYPE target, CharaBehavior self, List<CharaBehavior> list, out bool isGroup)
	{
		// A null list gets a new one; a given list is cleared and filled, and that same list is
		// returned.
		if (list == null) {
			list = new List<CharaBehavior>();
		}
		list.Clear();
		isGroup = false;

		eCharaType opposite = (chara_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		int t = (int)target;
		int kind;
		eCharaType side;
		bool noSelf = false;
		// For the four blocks, t / 16 picks the side and t % 16 the kind, which the switch below
		// compares against the unprefixed values. Example: t = 18 is block 1, the PLAYER side,
		// kind 2.
		if (t < (int)TARGET_TYPE.MYSELF) {
			int[] block = { (int)chara_type, (int)eCharaType.PLAYER, (int)opposite, (int)eCharaType.ALL };
			side = (eCharaType)block[t / 16];
			kind = t % 16;
		} else if (target == TARGET_TYPE.MYSELF) {
			// MYSELF ignores side and sort: only self, and only while alive; otherwise the list
			// comes back empty.
			if (self != null && self.IsAlive()) {
				list.Add(self);
			}
			return list;
		} else if (t <= (int)TARGET_TYPE.aGROUP_ALL_NOMYSELF) {
			int[] block = { (int)chara_type, (int)eCharaType.PLAYER, (int)opposite, (int)eCharaType.ALL };
			// The offset from GROUP_ALL_NOMYSELF picks the side in the same block order; kind
			// becomes GROUP_ALL so isGroup is set, and self is removed after the fetch.
			side = (eCharaType)block[t - (int)TARGET_TYPE.GROUP_ALL_NOMYSELF];
			kind = (int)TARGET_TYPE.GROUP_ALL;
			noSelf = true;
		} else {
			// Values past the group range count from HP_LOWRATE: r % 4 picks the side, and r below
			// 4 sorts by HP rate rising, otherwise falling. Example: r = 5 gives PLAYER, highest
			// rate first; r = 2 gives the opposite side, lowest first.
			int r = t - (int)TARGET_TYPE.HP_LOWRATE;
			int[] block = { (int)chara_type, (int)eCharaType.PLAYER, (int)opposite, (int)eCharaType.ALL };
			side = (eCharaType)block[r % 4];
			kind = (r < 4) ? -1 : -2;	// -1:HP割合の低い順 -2:高い順
		}

		// Living characters, steel guard included, stopped and down characters kept.
		GetMemberList(list, side, true, true, false, false);
		if (noSelf) {
			// Remove does nothing when self is null or not listed.
			list.Remove(self);
		}

		// Without self, distance sorts measure from the origin.
		Vector3 basePos = (self != null) ? self.cachedTransform.position : Vector3.zero;
		// List.Sort is not stable, so characters that tie may not keep their list order. A kind
		// with no case leaves list order and isGroup false.
		switch (kind) {
		case -1: list.Sort((a, b) => hpRate(a).CompareTo(hpRate(b))); break;
		case -2: list.Sort((a, b) => hpRate(b).CompareTo(hpRate(a))); break;
		case (int)TARGET_TYPE.RANDOM:
			// Fisher-Yates shuffle: Random.Range with ints excludes its upper bound, so j runs
			// from 0 to i and every order is equally likely.
			for (int i = list.Count - 1; i > 0; i--) {
				int j = Random.Range(0, i + 1);
				CharaBehavior tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
			break;
		case (int)TARGET_TYPE.HP_LOW: list.Sort((a, b) => a._param.hp.CompareTo(b._param.hp)); break;
		case (int)TARGET_TYPE.HP_HIGHT: list.Sort((a, b) => b._param.hp.CompareTo(a._param.hp)); break;
		case (int)TARGET_TYPE.HPMAX_LOW: list.Sort((a, b) => a._param.hpMax.CompareTo(b._param.hpMax)); break;
		case (int)TARGET_TYPE.HPMAX_HIGHT: list.Sort((a, b) => b._param.hpMax.CompareTo(a._param.hpMax)); break;
		case (int)TARGET_TYPE.ATK_LOW: list.Sort((a, b) => a._param.normalAtk.CompareTo(b._param.normalAtk)); break;
		case (int)TARGET_TYPE.ATK_HIGHT: list.Sort((a, b) => b._param.normalAtk.CompareTo(a._param.normalAtk)); break;
		case (int)TARGET_TYPE.LEVEL_LOW: list.Sort((a, b) => a._param.lv.CompareTo(b._param.lv)); break;
		case (int)TARGET_TYPE.LEVEL_HIGHT: list.Sort((a, b) => b._param.lv.CompareTo(a._param.lv)); break;
		case (int)TARGET_TYPE.DISTANCE_LOW:
			// Squared distances give the same order as distances, without a square root.
			list.Sort((a, b) => (a.cachedTransform.position - basePos).sqrMagnitude.CompareTo((b.cachedTransform.position - basePos).sqrMagnitude));
			break;
		case (int)TARGET_TYPE.DISTANCE_HIGHT:
			list.Sort((a, b) => (b.cachedTransform.position - basePos).sqrMagnitude.CompareTo((a.cachedTransform.position - basePos).sqrMagnitude));
			break;
		case (int)TARGET_TYPE.APPANAGE_NEAR:
		// The second variants sort the same as the first.
		case (int)TARGET_TYPE.APPANAGE_NEAR2:
			// 自陣に近い順: 味方の陣地は右端、敵の陣地は左端
			list.Sort((a, b) => homeDistance(a, chara_type).CompareTo(homeDistance(b, chara_type)));
			break;
		case (int)TARGET_TYPE.APPANAGE_FAR:
		case (int)TARGET_TYPE.APPANAGE_FAR2:
			list.Sort((a, b) => homeDistance(b, chara_type).CompareTo(homeDistance(a, chara_type)));
			break;
		case (int)TARGET_TYPE.GROUP_ALL:
			isGroup = true;
			break;
		}
		return list;
	}

	static float hpRate(CharaBehavior chara)
	{
		// A zero or negative hpMax gives 0, so such characters sort as lowest. The float cast
		// keeps the fraction: 300 of 1200 gives 0.25.
		return (chara._param.hpMax > 0) ? (float)chara._param.hp / chara._param.hpMax : 0.0f;
	}

	static float homeDistance(CharaBehavior chara, eCharaType home)
	{
		float x = chara.cachedTransform.position.x;
		// Distance along x from the home edge: for PLAYER from GetPosXMax, else from GetPosXMin.
		// With a max of 10, x = 7 gives 3.
		return (home == eCharaType.PLAYER) ? GroundManager.GetPosXMax() - x : x - GroundManager.GetPosXMin();
	}

	//! 助っ人キャラ
	public CharaBehavior FindHelper()
	{
		// First helper in list order, alive or not.
		for (int i = 0; i < _charaList.Count; i++) {
			if (_charaList[i] != null && _charaList[i]._param.isHelper) {
				return _charaList[i];
			}
		}
		return null;
	}

	//! pos から radius 以内(キャラの体の半径を含む)のキャラを近い順に
	public List<Pair<CharaBehavior, float>> FindNearPosition(CharaBehavior chara, eCharaType type, Vector3 pos, float radius)
	{
		List<Pair<CharaBehavior, float>> list = new List<Pair<CharaBehavior, float>>();
		List<CharaBehavior> members = GetMemberList(type, true, true, false, false);
		for (int i = 0; i < members.Count; i++) {
			CharaBehavior target = members[i];
			// The asking character is never its own neighbour; the radius test and the length both
			// come from BattleHitUtil.IsHit_Circle.
			if (target == chara) {
				continue;
			}
			float length;
			if (BattleHitUtil.IsHit_Circle(target, pos, radius, 1.0f, out length)) {
				list.Add(new Pair<CharaBehavior, float>(target, length));
			}
		}
		list.Sort(StaticCharaUtils.CompareFindListInstance);
		return list;
	}

	public List<Pair<CharaBehavior, float>> FindNear(CharaBehavior chara, eCharaType type, float radius)
	{
		return FindNearPosition(chara, type, chara.cachedTransform.position, radius);
	}

	public List<Pair<CharaBehavior, float>> FindLine(CharaBehavior chara, eCharaType type, float distance, bool bCtrl, bool bAi)
	{
		return FindLine(chara, type, chara.cachedTransform.position, distance, bCtrl, bAi);
	}

	//! pos のライン上で前方 distance 以内のキャラを近い順に。前方は bAi(味方の操作)なら -x、bCtrl(敵の操作)なら +x
	public List<Pair<CharaBehavior, float>> FindLine(CharaBehavior chara, eCharaType type, Vector3 pos, float distance, bool bCtrl, bool bAi)
	{
		List<Pair<CharaBehavior, float>> list = new List<Pair<CharaBehavior, float>>();
		// bAi takes precedence over bCtrl; with neither, a PLAYER character faces -x and any other
		// +x.
		float dir = bAi ? -1.0f : (bCtrl ? 1.0f : ((chara._type == eCharaType.PLAYER) ? -1.0f : 1.0f));
		// Only characters on the same ground row as pos count.
		int line = GroundManager.GetGroundZ(pos.z);
		List<CharaBehavior> members = GetMemberList(type, true, true, false, false);
		for (int i = 0; i < members.Count; i++) {
			CharaBehavior target = members[i];
			if (target == chara) {
				continue;
			}
			Vector3 tpos = target.cachedTransform.position;
			if (GroundManager.GetGroundZ(tpos.z) != line) {
				continue;
			}
			// Signed distance ahead: with dir -1 and pos.x 5, a target at 2 gives 3, kept if
			// distance is 3 or more; a target at 7 gives -2 and is behind.
			float length = (tpos.x - pos.x) * dir;
			if (length < 0.0f || length > distance) {
				continue;
			}
			list.Add(new Pair<CharaBehavior, float>(target, length));
		}
		list.Sort(StaticCharaUtils.CompareFindListInstance);
		return list;
	}

	//! 大型ボスの前線のx座標(ボスの体の端)。いなければ0
	public float GetBossLine()
	{
		// Starts at 0, so with no big boss, or only fronts below 0, the result is 0; among several
		// bosses the largest front wins. Example: x 3, bodyRadius 2, statusBodyRadius 1.5 give 6.
		float line = 0.0f;
		List<CharaBehavior> members = GetMemberList(eCharaType.ENEMY, true, true, false, false);
		for (int i = 0; i < members.Count; i++) {
			CharaBehavior boss = members[i];
			if (boss._param.isBigBossType()) {
				line = Mathf.Max(line, boss.cachedTransform.position.x + GetBossLineDist(boss));
			}
		}
		return line;
	}

	//! ボスの中心から前線までの距離
	public float GetBossLineDist()
	{
		List<CharaBehavior> members = GetMemberList(eCharaType.ENEMY, true, true, false, false);
		for (int i = 0; i < members.Count; i++) {
			// First big boss in list order.
			if (members[i]._param.isBigBossType()) {
				return GetBossLineDist(members[i]);
			}
		}
		return 0.0f;
	}

	static float GetBossLineDist(CharaBehavior boss)
	{
		// Body radius scaled by its status factor: 2 × 1.5 = 3.
		return boss._param.bodyRadius * boss._param.statusBodyRadius;
	}

	//! 味方のジョブが出すマナの色。bIncludeDead なら倒れたキャラの分も
	public List<ELEMENT_TYPE> GetActiveManaList(bool bIncludeDead)
	{
		List<ELEMENT_TYPE> list = new List<ELEMENT_TYPE>();
		List<JOB_TYPE> jobs = GetActiveJobList(bIncludeDead);
		for (int i = 0; i < jobs.Count; i++) {
			ELEMENT_TYPE mana = Constants.GetJobMana(jobs[i]);
			// Each color once, in order of first appearance.
			if (!list.Contains(mana)) {
				list.Add(mana);
			}
		}
		return list;
	}

	public List<JOB_TYPE> GetActiveJobList(bool bIncludeDead)
	{
		List<JOB_TYPE> list = new List<JOB_TYPE>();
		// With bIncludeDead every PLAYER character counts, dead and guarding included.
		List<CharaBehavior> members = bIncludeDead ? GetAllCharaList(eCharaType.PLAYER) : GetMemberList(eCharaType.PLAYER, true, true, false, false);
		for (int i = 0; i < members.Count; i++) {
			JOB_TYPE job = members[i]._param.jobType;
			if (!list.Contains(job)) {
				list.Add(job);
			}
		}
		return list;
	}

	//! ----- 配置物 -----

	public int addBombTransform(BombThrowCtrl bomb)
	{
		_bombList.Add(bomb);
		// The index is the position at add time; deleting an earlier bomb shifts later ones, so
		// the index then points elsewhere.
		return _bombList.Count - 1;
	}

	public List<BombThrowCtrl> getBombTransform()
	{
		// The live list, not a copy: changes made through it reach the manager.
		return _bombList;
	}

	public void deleteBombTransform(BombThrowCtrl bomb)
	{
		_bombList.Remove(bomb);
	}

	public void addWallTransform(Transform wall)
	{
		_wallList.Add(wall);
	}

	public List<Transform> getWallTransform()
	{
		return _wallList;
	}

	public void deleteWallTransform(Transform wall)
	{
		_wallList.Remove(wall);
	}

	public void addFirePointTransform(MonoBehaviour point)
	{
		_firePointList.Add(point);
	}

	public void deleteFirePointTransform(MonoBehaviour point)
	{
		_firePointList.Remove(point);
	}

	public void addEchoAreaTransform(MonoBehaviour area)
	{
		_echoAreaList.Add(area);
	}

	public void deleteEchoAreaTransform(MonoBehaviour area)
	{
		_echoAreaList.Remove(area);
	}

	//! ウェーブが変わる時に消す弾
	public void addContRemoveBullet(MonoBehaviour bullet)
	{
		_contRemoveBulletList.Add(bullet);
	}

	public void removeContRemoveBullet(MonoBehaviour bullet)
	{
		_contRemoveBulletList.Remove(bullet);
	}

	public void addPutMapWeapon(MonoBehaviour weapon)
	{
		_putMapWeaponList.Add(weapon);
	}

	public void removePutMapWeapon(MonoBehaviour weapon)
	{
		_putMapWeaponList.Remove(weapon);
	}

	//! ----- エフェクトのアセットバンドル -----

	public void addAssetBundleLoadEffect(string file_name)
	{
		if (!_assetBundleLoadEffectList.Contains(file_name)) {
			_assetBundleLoadEffectList.Add(file_name);
		}
	}

	//! このバトルでアセットバンドルから読むエフェクトか
	public bool isAssetBundleLoadEffect(string file_name)
	{
		return _assetBundleLoadEffectList.Contains(file_name);
	}

	//! ----- ミッション集計 -----

	public void Mission_countChain(int chain)
	{
		// Keeps the longest chain reported.
		_missionMaxChain = Mathf.Max(_missionMaxChain, chain);
	}

	public void Mission_damageValue(int damage)
	{
		// Summed over the battle.
		_missionDamage += damage;
	}

	public void Mission_execSkill(CharaBehavior chara)
	{
		_missionSkillCount++;
	}

	public void Mission_execSkillPattern(CharaBehavior chara, BattleBossPattern pattern)
	{
		_missionSkillPatternCount++;
	}

	//! ----- モーションイベント -----

	//! 読み込むモーションイベントデータの要求を作る。モーション"r_X"のデータは"el_X"
	public static void loadCharaMotionEventData(Dictionary<string, MotionEventLoadRequestData> dic, List<CharacterFactory.cLoadRequestData> load_list, bool overwrite)
	{
		for (int i = 0; i < load_list.Count; i++) {
			string name = load_list[i]._name;
			// Only "r_" motions have event data; other and empty names are skipped.
			if (string.IsNullOrEmpty(name) || !name.StartsWith("r_")) {
				continue;
			}
			// Swaps the prefix: "r_attack01" becomes "el_attack01".
			string asset = "el_" + name.Substring(2);
			// An asset already requested keeps its first request unless overwrite is set, in which
			// case the later motion replaces it.
			if (dic.ContainsKey(asset) && !overwrite) {
				continue;
			}
			MotionEventLoadRequestData req = new MotionEventLoadRequestData();
			req._motionName = name;
			req._assetName = asset;
			dic[asset] = req;
		}
	}

	//! 要求したモーションイベントデータをアセットバンドルから読み、読めたものごとに callback を呼ぶ
	public static void loadReqCharaMotionEventData(Dictionary<string, MotionEventLoadRequestData> dic, System.Action<object, AssetBundleManager.AssetInfo> callback)
	{
		AssetBundleManager manager = AssetBundleManager.Get();
		foreach (MotionEventLoadRequestData req in dic.Values) {
			// LoadRequest reads at once, so GetObject right after finds it; an asset already held
			// is not read again.
			manager.LoadRequest(typeof(TextAsset), MotionEventPath, req._assetName);
			TextAsset text = manager.GetObject(typeof(TextAsset), req._assetName, MotionEventPath) as TextAsset;
			// A missing asset gets no callback.
			if (text == null) {
				continue;
			}
			// The callback gets a fresh AssetInfo, not the held one; ReleaseObject(AssetInfo) also
			// matches by name and path, so passing it back still releases the held entry.
			AssetBundleManager.AssetInfo info = new AssetBundleManager.AssetInfo();
			info.type = typeof(TextAsset);
			info.path = MotionEventPath;
			info.assetName = req._assetName;
			info.assetObject = text;
			callback(req, info);
		}
	}
}
