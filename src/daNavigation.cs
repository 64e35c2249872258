/*
 * Holds banner display settings and an experience-bonus campaign record. ExpBonus answers its
 * timing questions by comparing its end field with DataManager.getServerTime(), and its bonus-kind
 * questions by testing flg and the two multipliers.
 */
using UnityEngine;
using System;
using AppJson = MiniJSON;

public class ExpBonus
{
	public float	rank_exp;	// プレイヤー経験値増加倍率
	public float	chara_exp;	// キャラ経験値増加倍率
	public int		end;		// 終了日時
	public int		flg;		// ボーナス区分（1：ビギナー、2：帰還者）
	
	//----------------------------------
	//	Method
	//----------------------------------
	public ExpBonus(){}
	
	// バンナーが表示中かを返す
	public bool isValid ()
	{
		bool ret = false;
		// The comparison is strict, so the bonus counts as valid only while server time is below
		// end and is already invalid when they are equal.
		if( DataManager.getServerTime() < end ){
			ret = true;
		}
		return ret;
	}
	
	// ボーナス増加中か
	public bool isBonus {
		// Any flg other than 1 or 2, including the default 0, reports no bonus whatever the
		// multiplier values are.
		get{ return isBeginnerBonus || isComeBackBonus; }
	}
	
	// 初心者ボーナス中か
	public bool isBeginnerBonus {
		get{ return flg == 1; }
	}
	
	// カムバックボーナス中か
	public bool isComeBackBonus {
		get{ return flg == 2; }
	}
	
	// プレイヤー経験値ボーナスか
	public bool isRankExpBonus {
		get{ return rank_exp > 0.0f; }
	}
	
	// キャラ経験値ボーナスか
	public bool isCharaExpBonus {
		get{ return chara_exp > 0.0f; }
	}

	// 終了までの残り時間
	public int diffTime {
		get {
			// The result is not clamped and goes negative after the end; for example, end 1000 and
			// server time 1060 give -60.
			return end - DataManager.getServerTime();
		}
	}
}

// ナビゲーション情報
public class NavigationData
{
	public bool view;			// バナー表示設定
	public bool isEvent;		// バナー左端のイベント告知表示設定
	public string url;			// バナー遷移先
	public string img;			// バナー画像名
	public ExpBonus exp_bonus = null;	// 経験値倍キャンペーン情報
	
	//----------------------------------
	//	Method
	//----------------------------------
	public NavigationData(){
		view = true;
		isEvent = false;
		url = String.Empty;
		img = String.Empty;
	}
}

// ナビゲーションのデータ管理
public class daNavigation
{
	public NavigationData data;
	
	//----------------------------------
	//	Method
	//----------------------------------
	public daNavigation(){}
}
