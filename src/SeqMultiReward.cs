/*
 * Runs the multi-reward screen as a state machine stepped once per frame in Update. Awake chooses
 * the start state: End for an empty reward list, StartBox02 when returning from the "Reward"
 * sequence, or StartBox01 otherwise. After the first box animation, rewards flagged special are
 * turned into cards and passed to SeqReward before the "Reward" sequence is requested; otherwise
 * the flow moves on to the second box or straight to waiting for a tap. The tap handler,
 * subscribed only while enabled, moves WaitTouch to End, which requests the "Map" sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeqMultiReward : MonoBehaviour
{
	public PanelMultiTreasure _panelMultiTreasure = null;
	private Sequense _seq;
	private float _sequenseTime;

	//=========================================================================================
	// 一度だけ初期化するメソッド
	//=========================================================================================
	private void Awake()
	{
		DataManager.reward.GetList();
		if (DataManager.reward.GetListCount() == 0)
		{
			SetSequence(Sequense.End);
		}
		else
		{
			string lastSequenceName = SequenceManager.GetLastSequenceName();
			// Returning from the Reward sequence skips the first box and starts with the second.
			if (lastSequenceName == "Reward")
			{
				SetSequence(Sequense.StartBox02);
			}
			else
			{
				SetSequence(Sequense.StartBox01);
			}
		}
	}

	private void OnEnable()
	{
		//タップ用メソッド
		FingerGestures.OnFingerTap += Reward_OnFingerTap;
	}

	private void OnDisable()
	{
		//タップ用メソッド
		FingerGestures.OnFingerTap -= Reward_OnFingerTap;
	}

	private enum Sequense
	{
		None = 0,			//なし
		StartBox01,			//開始
		WaitBox01,			//ボックス開始まで
		StartBox02,			//ボックス開始
		FadeBox02,			//ボックスフェード率
		WaitBox02,			//待
		StartTouch,       	//タッチ開始
		WaitTouch,          //タッチ待機                                                       
		End,       			//終了                                                  
		Max,
	}

	//----------------------------------------------------
	// シーケンス切り替え
	//----------------------------------------------------

	private void SetSequence(Sequense seq)
	{
		_seq = seq;
		_sequenseTime = 0.0f;
	}

	//----------------------------------------------------

	void Update()
	{
		_sequenseTime += Time.deltaTime;

		switch (_seq)
		{
			case Sequense.None:

				break;
			case Sequense.StartBox01:
				_panelMultiTreasure.Initialize(false);
				SetSequence(Sequense.WaitBox01);
				break;
			case Sequense.WaitBox01:
				if (_panelMultiTreasure.IsAnimationEnd())
				{
					bool isPlayMovie = false;
					// Walks the rewards in order, collecting specials that map to a card type, and
					// stops at the first non-special item. For example, [special card, special
					// chara_rf, normal, special card] yields two cards.
					if (isSpecial())//特別報酬があるならリストを必要な分だけ絞り込む
					{
						List<CardInfo> rewardList = new List<CardInfo>();
						List<ItemDetail> rewardItems = DataManager.reward.GetList();
						for (int i = 0; i < rewardItems.Count; ++i)
						{
							ItemDetail item = rewardItems[i];

							// Special items that are not cards, or whose kind is not listed, are
							// skipped without ending the walk.
							if (item.special)
							{
								if (item.isCardType)
								{
									CardInfo card = null;
									switch (item.type)
									{
										case TreasureKind.card:
											card = new CardInfo(item.id, CardType.Chara);
											break;
										case TreasureKind.chara_rf:
											card = new CardInfo(item.id, CardType.CharaReinforce);
											break;
										case TreasureKind.weapon_rf:
											card = new CardInfo(item.id, CardType.WeaponReinforce);
											break;
										case TreasureKind.weapon_ev:
											card = new CardInfo(item.id, CardType.WeaponEvolve);
											break;
										case TreasureKind.chara_lb: // LB
											card = new CardInfo(item.id, CardType.CharaLimitBreak);
											break;
									}

									if (card != null)
									{
										rewardList.Add(card);
										isPlayMovie = true;
									}
								}
							}
							else
							{
								//ここは動画再生せず終了
								if (isPlayMovie)
								{
									SeqReward.RefineList(rewardList);
									SequenceManager.ChangeSequence("Reward");
									SetSequence(Sequense.End);
								}
								else
								{
									SetSequence(Sequense.StartBox02);
								}
								// Leaves only the for loop; the check below sees that the state
								// has already changed and does nothing.
								break;
							}
						}
						// Still being in WaitBox01 means the list ended without a non-special
						// item, so the same decision is made here.
						if (_seq == Sequense.WaitBox01)
						{
							if (isPlayMovie)
							{
								SeqReward.RefineList(rewardList);
								SequenceManager.ChangeSequence("Reward");
								SetSequence(Sequense.End);
							}
							else
							{
								SetSequence(Sequense.StartBox02);
							}
						}
					}
					else
					{
						// With no special rewards, the new-card list is cleared and the flow goes
						// straight to waiting for a tap.
						SeqReward.ClearNewCardList();
						SetSequence(Sequense.StartTouch);
					}
				}
				break;
			case Sequense.StartBox02:
				_panelMultiTreasure.Initialize(true);
				SetSequence(Sequense.FadeBox02);
				break;
			case Sequense.FadeBox02:
				// Holds the transition and fade until the panel reports its textures are ready.
				if(_panelMultiTreasure.IsTextureReady())
				{
					SequenceManager.FinishTransition();
					_panelMultiTreasure.FinishFade();
					SetSequence(Sequense.WaitBox02);
				}
				break;
			case Sequense.WaitBox02:
				if (_panelMultiTreasure.IsAnimationEnd())
				{
					SetSequence(Sequense.StartTouch);
				}				
				break;
			case Sequense.StartTouch:
                SequenceManager.ShowTouchPlease(true);
				SetSequence(Sequense.WaitTouch);
				break;
			case Sequense.WaitTouch:
				//ここはReward_OnFingerTapで操作してる
				break;	
			case Sequense.End:
                // Hides the touch prompt and requests the Map sequence on each frame this state is
                // reached.
                SequenceManager.ShowTouchPlease(false);
				SequenceManager.ChangeSequence("Map");
				break;
		}
	}

	//特別報酬があるか
	private bool isSpecial()
	{
		List<ItemDetail> rewardItems = DataManager.reward.GetList();
		for (int i = 0; i < rewardItems.Count; ++i)
		{
			ItemDetail item = rewardItems[i];

			if (item.special)
			{
				return true;
			}
		}

		return false;
	}

	//----------------------------------------------------
	// ユーザーの操作によってフローを制御する
	//----------------------------------------------------

	//----------------------------------------------------
	// Reward_OnFingerTap
	// 
	// 引数
	//  fingerIndex	タップした指のインデックス
	//  fingerPos	スクリーン座標のタップした位置
	//  戻り値		なし
	//----------------------------------------------------
	void Reward_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// Only WaitTouch reacts; taps in any other state, including during box animations, are
		// ignored.
		switch (_seq)
		{
			case Sequense.None:

				break;
			case Sequense.StartBox01:

				break;
			case Sequense.WaitBox01:

				break;
			case Sequense.StartBox02:

				break;
			case Sequense.WaitBox02:

				break;
			case Sequense.StartTouch:

				break;
			case Sequense.WaitTouch:
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				SetSequence(Sequense.End);
				break;
			case Sequense.End:
				break;
		}
	}
}
