/*
 * Keeps four character tables: characters, reinforcement materials, limit-break materials and
 * same-character links. After the tables are loaded, SortList orders the first three with this
 * class's own comparers, so the get methods can binary-search them by id. Each search reuses one
 * probe object per table and locks on that probe. samechara is never sorted and is scanned in
 * order. The static helpers look items up through DataManager.chara and DataManager.weapon, not
 * through the instance they are called on. They map a prize kind to the matching table and give a
 * fallback value for other kinds or unknown ids.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// キャラクターマスター（キャラ・強化素材・限界突破素材・同キャラクター）.
/// daCharacter_J から詰め替えられ、SortList の後に ID の二分探索で引く.
/// </summary>
public class daCharacter : IComparer<charaParameter>, IComparer<charaReinParam>, IComparer<charaLimitBreakParam>
{
	public charaParameter[] charainfo;
	public charaReinParam[] chararein;
	public charaLimitBreakParam[] charalb;
	public sameCharacter[] samechara;

	/// <summary>
	/// Each probe holds only the id being searched for, so a lookup needs no new object; the lock
	/// on the probe keeps two callers from overwriting its id during a search.
	/// </summary>
	private charaParameter _SearchObject_charainfo = new charaParameter();			// ソート用比較検索オブジェクト
	private charaReinParam _SearchObject_chararein = new charaReinParam();			// ソート用比較検索オブジェクト
	private charaLimitBreakParam _SearchObject_charalb = new charaLimitBreakParam();	// ソート用比較検索オブジェクト

	// idでソートするときの大小判定
	int IComparer<charaParameter>.Compare(charaParameter x, charaParameter y)
	{
		// charaParameter is ordered by cid and the other two types by id; SortList and the
		// searches must use this same ordering, or BinarySearch can miss entries that exist.
		return x.cid.CompareTo(y.cid);
	}
	int IComparer<charaReinParam>.Compare(charaReinParam x, charaReinParam y)
	{
		return x.id.CompareTo(y.id);
	}
	int IComparer<charaLimitBreakParam>.Compare(charaLimitBreakParam x, charaLimitBreakParam y)
	{
		return x.id.CompareTo(y.id);
	}

	public void clear() {
		charainfo = null;
		chararein = null;
		charalb = null;
		samechara = null;
	}

	public int charainfoLength {
		get { return (charainfo != null) ? charainfo.Length : 0; }
	}

	/// <summary>
	/// No bounds or null check: index must be from 0 to charainfoLength - 1, and a null table
	/// throws.
	/// </summary>
	public charaParameter charaInfoIndex(int index) {
		return charainfo[index];
	}

	/// <summary>
	/// キャラクターIDからキャラクターマスターを取得
	/// </summary>
	public charaParameter get(int id) {
		if( charainfo == null ) {
			return null;
		}
		lock( _SearchObject_charainfo ) {
			// 二分法で探す
			_SearchObject_charainfo.cid = id;
			// BinarySearch gives a negative number when the id is absent, hence the 0 <= index
			// test. If charainfo was not sorted by SortList after loading, an existing id can be
			// missed. With duplicate cids, any one of them may be returned.
			int index = Array.BinarySearch(charainfo, _SearchObject_charainfo, this);
			if( 0 <= index ) {
				return charainfo[index];
			}
		}
		return null;
	}

	public charaReinParam getReinforce(int id) {
		if( chararein == null ) {
			return null;
		}
		lock( _SearchObject_chararein ) {
			_SearchObject_chararein.id = id;
			int index = Array.BinarySearch(chararein, _SearchObject_chararein, this);
			if( 0 <= index ) {
				return chararein[index];
			}
		}
		return null;
	}

	public charaLimitBreakParam getLimitBreak(int id) {
		if( charalb == null ) {
			return null;
		}
		lock( _SearchObject_charalb ) {
			_SearchObject_charalb.id = id;
			int index = Array.BinarySearch(charalb, _SearchObject_charalb, this);
			if( 0 <= index ) {
				return charalb[index];
			}
		}
		return null;
	}

	/// <summary>
	/// 同キャラクター扱いの元になるキャラクターIDを返す。登録が無ければそのまま返す
	/// </summary>
	public int getSrcCharaId(int cid) {
		// Linear scan; the first entry with this cid wins and its src_cid is not looked up again.
		// For example, with an entry {cid 1050, src_cid 1000}, 1050 gives 1000 and 1000 gives
		// 1000.
		if( samechara != null ) {
			for( int i = 0; i < samechara.Length; i++ ) {
				if( samechara[i].cid == cid ) {
					return samechara[i].src_cid;
				}
			}
		}
		return cid;
	}

	/// <summary>
	/// 各テーブルが読み込まれている必要がある
	/// </summary>
	public void SortList() {
		// samechara is left unsorted because getSrcCharaId reads it linearly.
		if( charainfo != null ) { Array.Sort(charainfo, this); }
		if( chararein != null ) { Array.Sort(chararein, this); }
		if( charalb != null ) { Array.Sort(charalb, this); }
	}

	/// <summary>
	/// プレゼントのカードの職業。カード以外は MAX
	/// </summary>
	public static JOB_TYPE GetJobType(ItemDetail data) {
		// A kind whose lookup misses breaks out of the switch and gets MAX, the same value as a
		// kind with no case.
		switch( data.type ) {
		case TreasureKind.card: {
				charaParameter chara = DataManager.chara.get(data.id);
				if( chara != null ) { return chara.jobtype; }
			}
			break;
		case TreasureKind.chara_rf: {
				charaReinParam rein = DataManager.chara.getReinforce(data.id);
				if( rein != null ) { return rein.jobtype; }
			}
			break;
		case TreasureKind.chara_lb: {
				charaLimitBreakParam lb = DataManager.chara.getLimitBreak(data.id);
				if( lb != null ) { return lb.jobtype; }
			}
			break;
		}
		return JOB_TYPE.MAX;
	}

	/// <summary>
	/// プレゼントのカードのレア度。カード以外は 0
	/// </summary>
	public static int GetRarity(ItemDetail data) {
		switch( data.type ) {
		case TreasureKind.card: {
				charaParameter chara = DataManager.chara.get(data.id);
				if( chara != null ) { return chara.rarity; }
			}
			break;
		case TreasureKind.chara_rf: {
				charaReinParam rein = DataManager.chara.getReinforce(data.id);
				if( rein != null ) { return rein.rarity; }
			}
			break;
		case TreasureKind.chara_lb: {
				charaLimitBreakParam lb = DataManager.chara.getLimitBreak(data.id);
				if( lb != null ) { return lb.rarity; }
			}
			break;
		// Only rarity covers the two weapon kinds; a weapon id that is not found falls through to
		// 0 like any other miss.
		case TreasureKind.weapon_rf: {
				weaponReinforce wrf = DataManager.weapon.getReinforce(data.id);
				if( wrf != null ) { return wrf.rarity; }
			}
			break;
		case TreasureKind.weapon_ev: {
				weaponEvolve wev = DataManager.weapon.getEvolve(data.id);
				if( wev != null ) { return wev.rarity; }
			}
			break;
		}
		return 0;
	}

	/// <summary>
	/// プレゼントのカードの武器種別（WeaponKind の値）。武器の無いものは -1
	/// </summary>
	public static int GetWeaponType(ItemDetail data) {
		switch( data.type ) {
		case TreasureKind.card: {
				charaParameter chara = DataManager.chara.get(data.id);
				if( chara != null ) {
					// A card's weapon type comes from its character's weaponid, so both the
					// character and its weapon must be found; chara_rf, chara_lb and weapon_ev get
					// -1.
					weaponParameter wp = DataManager.weapon.get(chara.weaponid);
					if( wp != null ) { return (int)wp.type; }
				}
			}
			break;
		case TreasureKind.weapon_rf: {
				weaponReinforce wrf = DataManager.weapon.getReinforce(data.id);
				if( wrf != null ) { return (int)wrf.type; }
			}
			break;
		}
		return -1;
	}
}
