/*
 * Holds a fixed table of one-time help dialogs and opens one of them under a given parent. Each
 * table entry pairs a title and a message with the user flag that marks it as read. ShowFirstDesc
 * picks an entry by casting eFirstDescID to an array index. It sends that entry's flag to the data
 * manager, builds and positions the shared common dialog panel, and wires the OK button. Pressing
 * OK dismisses the panel and then runs the caller's callback.
 */
using UnityEngine;
using System;

public class FirstDesc
{
	/// <summary>
	/// The cast (int)id in ShowFirstDesc is the only lookup into this array, so each entry's
	/// position must match its eFirstDescID value. Inserting or reordering entries changes which
	/// dialog an id opens. Inside messages, NGUIFontColorTag.red starts a red span that "[-]" ends,
	/// and "\n" breaks the label line.
	/// </summary>
	public static readonly sFirstDescItem[] _itemList = new sFirstDescItem[]
	{
	   new sFirstDescItem()
	   {
			title = "■出会いクエストについて■",
			message = "仲間と出会うための新しいクエストが開放！\nクエストをクリアすることで仲間になるキャラがいるよ！\n\n" +
				NGUIFontColorTag.red + "仲間に加えることができれば\n他の仲間よりも強いかも！？[-]",
			flag = USER_FLAGS.READ_MEET_QUEST
	   },
		new sFirstDescItem()
		{
			title = "■クエストについて■",
			message = "仲間が増えると、新しいクエストが開放！\n" +
				NGUIFontColorTag.red + "クエストをクリアすることで、様々なアイテムや\n特殊なボーナスを得ることができるよ！[-]\n\nどんどん仲間を増やして、クエストを解いていこう！",
			flag = USER_FLAGS.READ_CHARA_QUEST
		},
	   new sFirstDescItem()
	   {
			title = "■絆クエストについて■",
			message = "仲間のレベルが上がると、新しいクエストが開放！\nクエストをクリアして、仲間との絆を深めることで\n" +
				NGUIFontColorTag.red + "仲間のアビリティが覚醒することも！？[-]",
			flag = USER_FLAGS.READ_LVUP_QUEST
	   },
		new sFirstDescItem()
		{
			title = "■チェインストーリーについて■",
			message = "物語の重要人物が仲間になると\n開放される特別なクエスト。\n" +
				NGUIFontColorTag.red + "チェインストーリーをクリアすると\nいいことがあるかも！？[-]\n\n※クエスト開放の条件は、「メニュー」の\nシナリオ一覧で確認できます。",
			flag = USER_FLAGS.READ_CHAIN_QUEST
		},
	   new sFirstDescItem()
	   {
			title = "■魔神襲来について■",
			message = "プレイ中、黒の軍勢の強大なる幹部\n『魔神』が襲ってくることがあるよ。\nフレンドと協力して魔神を撃破しよう！\n\n" + NGUIFontColorTag.red + "※詳しくはイベント情報を見てみよう！[-]",
			flag = USER_FLAGS.READ_RAID_SYSTEM
	   },
		new sFirstDescItem()
		{
			title = "■限界突破について■",
			message = "ベースと同じアルカナを素材にして\n合成すると、限界突破が発生するよ！\n" +
				NGUIFontColorTag.red + "限界突破したキャラクターは\nレベルの最大値がさらにアップ！" +
					"[-]\nさらにHPとATKに限界突破ボーナスが\n加わり、ステータスもアップ！",
			flag = USER_FLAGS.READ_LIMIT_BREAK
		},
		new sFirstDescItem()
		{
			title = "■武器進化について■",
			message = "武器進化のアルカナを合成の素材にして\nベースに選んだ仲間の武器を進化させよう！\n\n" +
				NGUIFontColorTag.red + "武器を進化させると能力の最大値が上昇！\n特殊な能力が付加されることも！？[-]\nキャラと武器の、最強の組み合わせを探そう！",
			flag = USER_FLAGS.READ_WEAPON_EVOLVE
		},
		new sFirstDescItem()
		{
			title = "■武器強化について■",
			message = "武器強化のアルカナを合成素材にして\n仲間の武器を強化しよう！\n\n" +
				"・武器強化は成功率があり、失敗することもあります\n・見事成功できれば、攻撃ダメージなどがUP！\n・複数まとめて合成すれば、成功率を上げることができます",
			flag = USER_FLAGS.READ_WEAPON_REINFORCE
		},
		new sFirstDescItem()
		{
			title = "■■",
			message = string.Empty,
			flag = USER_FLAGS.READ_CHAIN_COMBO
		},
	   new sFirstDescItem()
	   {
			title = "■ショップについて■",
			message = "ショップでは、精霊石や回復アイテムを\n購入することができるよ！\n\nお買い得商品の情報は、お知らせを見てみよう。",
			flag = USER_FLAGS.READ_SHOP_GUIDE
	   },
	   new sFirstDescItem()
	   {
			title = "■シナリオ一覧について■",
			message = NGUIFontColorTag.red + "いままで見たストーリーを\nもう一度見ることができるよ！[-]\n\nまだ開放していないクエストの条件を確認したり、\nイベントの結果を見ることもできるよ。",
			flag = USER_FLAGS.READ_SCENARIO_GUIDE
	   },
		new sFirstDescItem()
		{
			title = "■プレイヤーランクアップ■",
			message = "プレイヤーの経験値がたまると\nプレイヤーランクがアップ！\n\n" +
					NGUIFontColorTag.red + "ランクアップすると、APが全回復！[-]\nまた、最大APやパーティコスト\n最大フレンド数が増えていくよ。",
			flag = USER_FLAGS.READ_USER_LVUP
		},
		new sFirstDescItem()
		{
			title = "■チャットについて■",
			message = NGUIFontColorTag.red + "チャットを使って、コミュニケーションを広げよう！[-]\n" +
				"公式グループでほかのプレイヤーと話したり\n自分のグループを作って友達と話せたりできるよ。",
			flag = USER_FLAGS.READ_NAKAMAP
		},
		new sFirstDescItem()
		{
			title = "■リングSHOPについて■",
			message = "フォーチュンリングをレアアルカナや\nアイテムと交換できるよ！\n\n" +
				NGUIFontColorTag.red + "フォーチュンリングは、レア以上のアルカナを\n売却した時などに入手できるよ。[-]",
			flag = USER_FLAGS.READ_FORTUNE_RING
		},
		new sFirstDescItem()
		{
			title = "■一括ダウンロードについて■",
			message = "ゲームのデータを事前にダウンロードすることで\n通信を減らし、快適にプレイすることができます。",
			flag = USER_FLAGS.READ_DATA_DOWNLOAD
		},
	   new sFirstDescItem()
	   {
			title = "■武器強化の成功率■",
			message = "成功率１００％を超えると、超えたぶんだけ\nまとめて強化ができるよ！\n\n※例えば、成功率２００％なら\n必ず２回分、武器が強化されるよ！",
			flag = USER_FLAGS.READ_WEAPON_REIN_OVER_100
	   },
		new sFirstDescItem()
	   {
			title = "■超気合の実について■",
			message = "超気合の実を使用すると\nソウルを消費せずに、攻撃力UPした状態で\n全力攻撃を行うことができます！",
			flag = USER_FLAGS.READ_SUPER_GUTS
	   },
		new sFirstDescItem()
		{
			title = "■出会いの物語について■",
			message = "仲間になったキャラクターとの出会いのドラマを\n楽しむことが出来るクエストです！\n\n" +
					NGUIFontColorTag.red + "クリアすると仲間のアビリティが覚醒することも！？[-]",
			flag = USER_FLAGS.READ_MEET_EVENT
		},
		new sFirstDescItem()
		{
			title = "■復活の実について■",
			message = NGUIFontColorTag.red + "ゲームオーバーになったときに使えば\nその場で復活できるよ！[-]\n強敵に敗れてしまったときは\n思い切って使ってみよう！",
			flag = USER_FLAGS.READ_REVIVAL_ITEM
		},
	   new sFirstDescItem()
	   {
			title = "■限界突破アルカナについて■",
			message = "キャラクターに素材として合成すると\n限界突破が発生するよ！\n" +
					NGUIFontColorTag.red + "限界突破したキャラクターは\nレベルの最大値がさらにアップ！" +
					"[-]\nさらにHPとATKに限界突破ボーナスが\n加わり、ステータスもアップ！",
			flag = USER_FLAGS.READ_LIMIT_BREAK_CARD
	   }
	};
	
	
    static Action<DP_RESULT> acg;

	/// <summary>
	/// The parent receives the dialog instance. resetPosition moves the dialog to the world origin
	/// before its depth is set. resultCallBack runs once, after the dialog is dismissed, and is
	/// given no result value.
	/// </summary>
	public static void ShowFirstDesc(
			Action resultCallBack
		  , eFirstDescID id
		  , GameObject parent
		  ,bool resetPosition
	)
	{
		// 親にダイアログプレハブの実体を生成する
        GameObject commonObj = NGUITools.AddChild(parent, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        // The instance is renamed because Unity names instantiated prefabs with a "(Clone)"
        // suffix.
        commonObj.name = "Panel_Common";
        // The read flag is sent as soon as the dialog opens, not when OK is pressed. The progress
        // icon stays up until the update's callback hides it, whatever DP_RESULT comes back. The
        // dialog does not wait for that update.
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.updateUserFlag(delegate(DP_RESULT res) {
            SequenceManager.ShowProgressIcon(false);
        } , _itemList[(int)id].flag);
		
		// This resets the world position before the local z change below, so the z offset is
		// applied to the reset position.
		if (resetPosition)
		{
			commonObj.transform.position = Vector3.zero;	
		}
		
        // Only z is changed. The x and y values left by AddChild, or by the world reset, are kept.
        Vector3 temp = commonObj.transform.localPosition;
        temp.z = -5.0f;
        commonObj.transform.localPosition = temp;

        // Yes、Noコールバック設定
        PanelCommonDialog dialog = commonObj.GetComponent<PanelCommonDialog>();
        // The bool result is ignored, so any answer dismisses the dialog. The null test relies on
        // Unity's overloaded ==, which also reports destroyed objects as null. In that branch the
        // assert's condition is false, so it always reports.
        dialog.SetCommonDialog(delegate (bool ret) {
            if (dialog == null)
            {
                DebugUtils.Assert(dialog != null, "Lambda中にオブジェクトが無効になった模様");
            }
            else
            {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                dialog.Dismiss(true);
                // The caller's callback runs after Dismiss has started, so it sees the dialog
                // already closing.
                resultCallBack();
            }
        } , PanelCommonDialog.TitleType.TextOnly, _itemList[(int)id].title, _itemList[(int)id].message, true, false);
        dialog.SetOKButtonTxt("OK");
	}
}
