/*
 * Shows the defeat screen after a lost battle and walks the player through continuing, giving up,
 * buying stones or watching a recorded movie. SetResult stores the battle outcome and starts
 * AnimatePanel, which after a delay opens the continue dialog built by InitContinueSelect. Button
 * presses arrive by name in ContinueGame, QuitGame and CoinShop, each of which either opens the
 * next dialog or sets a final state. Other code polls IsGiveUp, IsContinue and IsShowMovie to
 * learn the outcome, since nothing here ends the battle itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelResultLose : MonoBehaviour
{
	public GameObject	_nullLosePlate;
	public GameObject	_nullContinuePanel;

	private enum ContinueState
	{
		None = 0,
		SelectContinue,
		ConfirmQuit,
		SelectShop,
		BattleGiveUp,
		BattleContinue,
		Max,
	};
	/// <summary>
	/// Starts as Max from Awake, so IsGiveUp and IsContinue both return false until a dialog path
	/// reaches BattleGiveUp or BattleContinue.
	/// </summary>
	private ContinueState	_state;
	private bool			_bCanContinue = true;

	/// <summary>
	/// Holds the continue selection dialog; _checkDialog holds the quit and shop confirmations, so
	/// both can be created and reused separately under _nullContinuePanel.
	/// </summary>
	private PanelCommonDialog				_commonDialog;
	private PanelCommonDialog				_checkDialog;
	private PanelCoinShop					_panelCoinShop;

	/// <summary>
	/// Chooses which of the two defeat titles InitContinueSelect shows.
	/// </summary>
	private bool							_overLine;
	private int								_numStone;
	private int								_numRevival;
	private ITEMUSE_TYPE					_continueMode;
	private bool							_showMovie;

    private bool _bRaidBoss;
    private float _fAddRaidBossTime;

	void Awake()
	{
		_nullLosePlate.SetActive(false);
		_nullContinuePanel.SetActive(false);

		_numStone = 0;
		_numRevival = 0;
		_continueMode = ITEMUSE_TYPE.USE_STONE;

		_state = ContinueState.Max;

		_commonDialog = null;
		_checkDialog = null;

        _bRaidBoss = false;
        _fAddRaidBossTime = 0f;

		_bCanContinue = true;
		_showMovie = false;
	}

	public void	SetResult(bool overLine, int numRevival, int numStone, bool bRaidBoss, float addTime, bool bCanContinue)
	{
		// The coroutine runs only up to its first wait here, so the fields assigned below are
		// already set when it calls InitContinueSelect two seconds later.
		StartCoroutine(AnimatePanel());

		_overLine = overLine;
		_numRevival = numRevival;
		_numStone = numStone;

        _bRaidBoss = bRaidBoss;
        _fAddRaidBossTime = addTime;

		_bCanContinue = bCanContinue;
	}

	/// <summary>
	/// Receives the pressed button's label by name and compares it with the labels set in
	/// InitContinueSelect; branch order matters because the can't-continue checks must come before
	/// the revive and fallback branches.
	/// </summary>
	void ContinueGame(string buttnName)
	{
		bool is_tutorial = SequenceManager.IsTutorial();

		if ( _bCanContinue == false && buttnName == "戻る")
		{
			_commonDialog.Dismiss();
			_state = ContinueState.BattleGiveUp;
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		else if ( _bCanContinue == false && buttnName == "動画を見る")
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

			// While a recording is running and not cancelled, the player must confirm stopping it
			// before the movie flag is set.
			if (DataManager.record.isStarted && !DataManager.record.isCanceled)
			{
				// The current dialog is dismissed and dropped so a fresh one can be built; if the
				// player declines, InitContinueSelect sees null and builds the selection dialog
				// again.
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				if (_commonDialog == null)
				{
					GameObject obj = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
					_commonDialog = obj.GetComponent<PanelCommonDialog>();
				}
				_commonDialog.SetCommonDialog(delegate(bool ok)
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}
					if ( ok )
					{
						DataManager.record.getRecWrapper().StopRecoding();
						DataManager.record.ClearProgress();
						_showMovie = true;
					
						_commonDialog.Dismiss();
						_state = ContinueState.BattleGiveUp;
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					}
					else
					{
						_commonDialog.Dismiss(true);
						_commonDialog = null;
						InitContinueSelect();
					}
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				},
				PanelCommonDialog.TitleType.None,
				string.Empty,
				"録画を終了しますか？\n※動画は投稿できません。",
				true,
				true);
				_commonDialog.SetOKButtonTxt("はい");
				_commonDialog.SetCancelButtonTxt("いいえ");
			}
			else
			{
				_showMovie = true;
				DataManager.record.ClearProgress();
				_commonDialog.Dismiss();
				_state = ContinueState.BattleGiveUp;
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			}
		}
		else if (buttnName == "復活する！" && is_tutorial == false)
		{
			// With zero stones in stone mode no request is sent; the player goes straight to the
			// shop prompt. Revival item mode skips this check.
			if (_continueMode == ITEMUSE_TYPE.USE_STONE && _numStone == 0)
			{
				_commonDialog.Dismiss();
				InitShopSelect();
			}
			else
			{
				// Both ids default to -1: a normal quest sends only questId, a raid sends only
				// bossId.
				int questId = -1;
				int bossId = -1;
				if ( _bRaidBoss == false && 
					 DataManager.quest != null &&
					 DataManager.quest.lastPlayedQuest != null )
				{
					questId = DataManager.quest.lastPlayedQuest.quest_id;
				}
				
				if ( _bRaidBoss && DataManager.raid != null )
				{
					bossId = DataManager.raid.execCurrent.boss_id;
				}

				SequenceManager.ShowProgressIcon(true);

				DataManager.accessor.battleContinue(
					delegate(DP_RESULT result)
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						// Only OK continues the battle; a lack of items or stones reopens the shop
						// prompt over the still open dialog, and any other result ends in giving
						// up.
						switch(result)
						{
						case DP_RESULT.OK:
							_commonDialog.Dismiss();
							_state = ContinueState.BattleContinue;
							break;
						case DP_RESULT.ERR_ITEM_LACK:
						case DP_RESULT.ERR_STONE_NOT_ENOUGH:
							InitShopSelect();
							break;
						default:
							_commonDialog.Dismiss();
							_state = ContinueState.BattleGiveUp;
							break;
						}

						SequenceManager.ShowProgressIcon(false);
					},
					questId,
					bossId,
					_continueMode
				);
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
		else if (buttnName == "OK" && is_tutorial)
		{
			_commonDialog.Dismiss();
			_state = ContinueState.BattleContinue;
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
		else
		{
			_commonDialog.Dismiss();
			InitQuitConfirm();
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
	}

	/// <summary>
	/// Only the yes label ends the battle; every other press returns to the continue selection.
	/// </summary>
	void QuitGame(string buttnName)
	{
		if (buttnName == "はい")
		{
			_checkDialog.Dismiss();
			_state = ContinueState.BattleGiveUp;
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		else
		{
			_checkDialog.Dismiss();
			InitContinueSelect();
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
	}

	/// <summary>
	/// Called by the coin shop when it closes; reloading the stone count lets a purchase pass the
	/// zero-stone check in ContinueGame.
	/// </summary>
	void OnCoinShopClose()
	{
		_numStone = DataManager.user.player.soulStone;
		InitContinueSelect();
	}

	void CoinShop(string buttnName)
	{
		if (buttnName == "はい")
		{
			// 精霊石購入画面へ
			_checkDialog.Dismiss();
			// The shop panel is created once and reused if the player opens it again.
			if (_panelCoinShop == null)
			{
				GameObject shopObj = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Shop/Null_CoinShop") as GameObject);
				_panelCoinShop = shopObj.GetComponent<PanelCoinShop>();
			}
			_panelCoinShop.setCloseCallback(base.gameObject, "OnCoinShopClose");
			_panelCoinShop.BringIn();
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		else
		{
			_checkDialog.Dismiss();
			InitContinueSelect();
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
	}

	public bool IsGiveUp()
	{
		return _state == ContinueState.BattleGiveUp;
	}

	public bool IsContinue()
	{
		return _state == ContinueState.BattleContinue;
	}

	public bool IsShowMovie()
	{
		return _showMovie;
	}

	public void resetShowMovie()
	{
		_showMovie = false;
	}

	/// <summary>
	/// Builds one of three dialogs: a tutorial replay with only an OK button, a no-continue dialog
	/// offering the movie, or the revive offer.
	/// </summary>
	void InitContinueSelect()
	{
		if (_commonDialog == null)
		{
			GameObject panelObj = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = panelObj.GetComponent<PanelCommonDialog>();
		}

		string titleStr = _overLine ? "突破されてしまった……" : "全滅してしまった……";
		string fStr = string.Empty;
		PanelCommonDialog.TitleType titleType = PanelCommonDialog.TitleType.TextOnly;

		if (SequenceManager.IsTutorial())
		{
			// The tutorial uses OK as its only button, which ContinueGame matches only while the
			// tutorial is active.
			_commonDialog.SetCommonDialog(gameObject, "ContinueGame", titleType, titleStr, "もう一度プレイ", true, false);
			_commonDialog.SetOKButtonTxt("OK");
			_state = ContinueState.SelectContinue;
		}
		else if (_bCanContinue == false)
		{
			if (DataManager.raid.isCurrentBossAnger())
			{
				fStr  = NGUIFontColorTag.red + "このクエストは\nコンティニューできません。" + "[-]";
				fStr += "\n仲間と協力し、コンボを重ねて\n暴走魔神を撃破しよう！";
			}
			else
			{
				fStr  = NGUIFontColorTag.red + "このクエストは\nコンティニューできません。" + "[-]";
				fStr += "\nパーティを強化して再度挑もう！";
			}
			fStr += "\n\n動画を見てクエスト攻略のヒントにしよう！";
			
			_commonDialog.SetCommonDialog(gameObject, "ContinueGame", titleType, titleStr, fStr, true, true);
			_commonDialog.SetOKButtonTxt("動画を見る");
			_commonDialog.SetCancelButtonTxt("戻る");
			_state = ContinueState.SelectContinue;
		}
		else
		{
			// Revival items take priority over stones. For example, 2 items and 5 stones give
			// USE_ITEM and the stone count is never checked; 0 items and 0 stones give USE_STONE,
			// so pressing revive leads to the shop prompt.
			bool _isMainQuest = BattleManager.Get().isMainQuest;
			if (_isMainQuest)
			{
				titleStr = "メインクエストコンティニュー";
				fStr = _overLine ? "[FFA600]" + "突破されてしまった……" + "[-]" + "\n" : "[FFA600]" + "全滅してしまった……" + "[-]" + "\n";
				titleType = PanelCommonDialog.TitleType.CommonBase;
				if (_numRevival > 0)
				{
					fStr += NGUIFontColorTag.green + "復活の実" + "[-]" + "を１個使うと、ＨＰ全回復で復活できるよ！\n";
					fStr += "さらに" + NGUIFontColorTag.red + "マナを獲得" + "[-]" + "！" + NGUIFontColorTag.red + "攻撃力・HPが大幅に増加" + "[-]" + "！\n";
					fStr += "（現在の所持数：" + _numRevival + "個）";
					_continueMode = ITEMUSE_TYPE.USE_ITEM;
				}
				else
				{
					fStr += NGUIFontColorTag.green + "精霊石" + "[-]" + "を１個使うと、ＨＰ全回復で復活できるよ！\n";
					fStr += "さらに" + NGUIFontColorTag.red + "マナを獲得" + "[-]" + "！" + NGUIFontColorTag.red + "攻撃力・HPが大幅に増加" + "[-]" + "！\n";
					fStr += "（現在の所持数：" + _numStone + "個）";
					_continueMode = ITEMUSE_TYPE.USE_STONE;
				}
			}
			else if (_numRevival > 0)
			{
				fStr = NGUIFontColorTag.green + "復活の実" + "[-]" + "を１個使うと、ＨＰ全回復で復活できるよ！\n";
				fStr += AddContinueBonus();
				fStr += "（現在の所持数：" + _numRevival + "個）";
				_continueMode = ITEMUSE_TYPE.USE_ITEM;
			}
			else
			{
				fStr = NGUIFontColorTag.green + "精霊石" + "[-]" + "を１個使うと、ＨＰ全回復で復活できるよ！\n";
				fStr += AddContinueBonus();
				fStr += "（現在の所持数：" + _numStone + "個）";
				_continueMode = ITEMUSE_TYPE.USE_STONE;
			}

			_commonDialog.SetCommonDialog(gameObject, "ContinueGame", titleType, titleStr, fStr, true, true);
			_commonDialog.SetOKButtonTxt("復活する！");
			_commonDialog.SetCancelButtonTxt("あきらめる");
			_state = ContinueState.SelectContinue;
		}
	}

	/// <summary>
	/// Builds the extra bonus lines for the revive offer; the time line appears only for a raid
	/// boss with a positive added time. With the 0.## format, 30 shows as 30, 12.5 as 12.5 and
	/// 1.234 as 1.23.
	/// </summary>
	string AddContinueBonus()
	{
		string addBonusStr = "さらに、復活時に" + NGUIFontColorTag.red + "マナを獲得" + "[-]" + "！！\n";
		if ( _bRaidBoss &&
			 _fAddRaidBossTime > 0.0f )
		{
			addBonusStr += string.Format("魔神討伐の制限時間も" + NGUIFontColorTag.red + "{0:0.##}秒追加" + "[-]" + "されるよ！\n", _fAddRaidBossTime);
		}
		return addBonusStr;
	}

	/// <summary>
	/// Reuses _checkDialog and routes its buttons to QuitGame by name.
	/// </summary>
	void InitQuitConfirm()
	{
		if (_checkDialog == null)
		{
			GameObject panelObj = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_checkDialog = panelObj.GetComponent<PanelCommonDialog>();
		}

		string titleStr = "本当にバトルをあきらめますか？";
		string fStr = "獲得した宝箱やゴールド、経験値は\n失われてしまいます。\n\n本当によろしいですか？";
		_checkDialog.SetCommonDialog(gameObject, "QuitGame", PanelCommonDialog.TitleType.TextOnly, titleStr, fStr, true, true);
		_checkDialog.SetOKButtonTxt("はい");
		_checkDialog.SetCancelButtonTxt("いいえ");
		_state = ContinueState.ConfirmQuit;
	}

	void InitShopSelect()
	{
		if (_checkDialog == null)
		{
			GameObject panelObj = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_checkDialog = panelObj.GetComponent<PanelCommonDialog>();
		}

		string titleStr = "精霊石が不足しています";

		// If purchases are allowed, the yes and no buttons go to CoinShop; if not, a single OK
		// button whose handler always gives up, whatever value it receives.
		if (DataManager.gameinfo.settings.purchase)
		{
			string fStr = "精霊石を購入しますか？";
			_checkDialog.SetCommonDialog(gameObject, "CoinShop", PanelCommonDialog.TitleType.TextOnly, titleStr, fStr, true, true);
			_checkDialog.SetOKButtonTxt("はい");
			_checkDialog.SetCancelButtonTxt("いいえ");
			_state = ContinueState.SelectShop;
		}
		else
		{
			string fStr = "復活できませんでした";
			_checkDialog.SetOKButtonTxt("OK");
			_checkDialog.SetCommonDialog(delegate(bool res)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}
				_checkDialog.Dismiss();
				_state = ContinueState.BattleGiveUp;
			}, PanelCommonDialog.TitleType.TextOnly, titleStr, fStr, true, false);
		}
	}

	/// <summary>
	/// Shows the defeat plate, waits two seconds of scaled time, then shows the continue panel and
	/// its first dialog.
	/// </summary>
	IEnumerator AnimatePanel()
	{
		_nullLosePlate.SetActive(true);
		
		yield return new WaitForSeconds(2.0f);
		
		_nullContinuePanel.SetActive(true);
		
		InitContinueSelect();
		
		yield return null;
	}
}
