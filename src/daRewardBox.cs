/*
 * Data shapes for quest results: treasure boxes, rewards, casino payouts, result-screen flags and
 * fixed helper units. Two of them have behaviour. RewardBoxData picks a sprite name from its box
 * type, tier and open state, and FixedHelperData builds a CardInfo from its stats. SPGuest only
 * stores the helper array passed to Init.
 */
using UnityEngine;
using AppJson = MiniJSON;

//　宝箱リスト
public class TreasureList
{
	public int pre;
	public TreasureType box;
}

// クエスト完了画面フラグデータ
public class QuestDigestFlag
{
	public QDFlagChara[] chara;
	public QDFlagQuest[] quest;
	public QDFlagTime time;
}

public class QDFlagChara
{
	public int cid;
	public int lv;

	public QDFlagChara(){
	}
}

public class QDFlagQuest
{
	public int type;
	public int qid;
}

public class QDFlagTime
{
	public int start;
	public int end;
}

public class QDAppendSkill
{
	public int cid;
	public int idx;
}

// クエスト報酬の宝箱情報
public class RewardBoxData
{
	public TreasureBoxType	type;	// 宝箱種類
	public TreasureType		box;	// 宝箱のタイプ
	public int				id;		// 報酬ID

	public string GetSpriteName( bool isClosed )
	{
		// 蓄積報酬と蓄積・カジノ通常報酬はテキスト、閉じていたら色付きのボタンアイコン、開いていたら金銀銅のみ
		if (type == TreasureBoxType.stone && isClosed)
			return "main_gui_icon_stone_M_01";
		else if (type == TreasureBoxType.event_point && isClosed)
			return "btl_gui_tresure_info_05";
		else {
			// Stone and event_point boxes reach this switch only when open, so they share the tier
			// sprites. Card boxes differ from other types only for closed Silver and Gold. For
			// example, a closed card Gold gives main_gui_icon_arcana_M_03, while an open one gives
			// the same open sprite as the other types.
			switch( box ){
			case TreasureType.Normal: return (isClosed ? "btl_gui_tresure_info_01" : "btl_gui_tresuer_info_01_open");
			case TreasureType.Silver: return (isClosed ? (type==TreasureBoxType.card ? "main_gui_icon_arcana_M_02" : "btl_gui_tresure_info_02" ) : "btl_gui_tresuer_info_02_open");
			case TreasureType.Gold:   return (isClosed ? (type==TreasureBoxType.card ? "main_gui_icon_arcana_M_03" : "btl_gui_tresure_info_03" ) : "btl_gui_tresuer_info_03_open");
			}
		}
		// Reached for any box tier outside the three cases, so callers can receive null.
		return null;
	}
}

/// <summary>
/// カジノ用
/// </summary>
public class CasinoPayOut
{
	public int[] gold;
	public int[] silver;
	public int[] copper;
}

public class RewardData
{
	public TreasureKind		type;		// 報酬の種類
	public int			id;			// 識別ID
	public int			val;		// 数量
	public int			limited;	// limited = 0制限なし 1アイテム有効期限 2装備品チケット有効期限
	public int			mass;		// 倍率

	// カジノ用
	public bool hit;
	public int pay_out;
}

public class CasinoRewardData
{
	public RewardData[] gold;
	public int gold_time;
	public RewardData[] silver;
	public int silver_time;
	public RewardData[] copper;
}


// 助っ人用固定データ
public class FixedHelperData {
	public int		cid;
	public int		lv;
	public int		hp;
	public int		atk;
	public bool[]	skillflag;
	public string	helper_comment;
	public bool		enable_act;

	public CardInfo makeCardInfo()
	{
		// Only level, HP and attack are copied onto the card. skillflag, helper_comment and
		// enable_act are not passed.
		return new CardInfo( cid, CardType.Chara ){ lv=lv, HP=hp, ATK=atk };
	}
}

/// <summary>
/// すれ違い通信ゲストのデータ
/// </summary>
public class SPGuest {
	public FixedHelperData[] _helperData;

	/// <summary>
	/// ゲストの初期化
	/// </summary>
	public void Init( FixedHelperData[] data ) {
		// Keeps the caller's array reference, so later changes to that array show through
		// _helperData.
		_helperData = data;
	}
}
