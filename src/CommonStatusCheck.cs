/*
 * Puts up status dialogs on demand, each a prefab instantiated under _nullCommonDialog.
 * SetCardNumOverWarning is the public entry, and its panel sends the player to composing, to
 * alchemy, or into ExpandCardMaxNum. ExpandCardMaxNum checks soul stones, asks for confirmation,
 * calls the server to extend the card box and reports the result. One PanelCommonDialog is created
 * lazily and dropped on dismissal, so each follow-up dialog is a new instance. Every callback
 * first checks that this component still exists.
 */
using UnityEngine;

/**
CommonStatusCheckクラス.

一般的なダイアログを表示するクラス.
ステータスチェックなどの その都度変わるダイアログを表示する用.
*/
public class CommonStatusCheck : MonoBehaviour {

	private enum CoinShopMode
	{
		MODE_STAMINA,
		MODE_SOUL,
		MODE_BRAVE,
		MODE_CARD_EXPAND,
		MODE_CHALLENGEKEY,
		MAX
	}

	/// <summary>
	/// Reuses a dialog that has not been dismissed; it loads and attaches a new Panel_Common only
	/// when the reference is null.
	/// </summary>
	private void CreateCommonDialog()
	{
		if (_commonDialog == null)
		{
			GameObject gameObject = NGUITools.AddChild(_nullCommonDialog, (GameObject)Resources.Load("2D/Prefab/Common/Panel_Common"));
			gameObject.name = "Panel_Common";
			_commonDialog = gameObject.GetComponent<PanelCommonDialog>();
		}
	}

	private void DismissCommonDialog()
	{
		DismissCommonDialog(string.Empty);
	}

	/// <summary>
	/// An empty name plays no sound. Dismissing also drops the reference, so the next
	/// CreateCommonDialog builds a new panel.
	/// </summary>
	private void DismissCommonDialog(string seName)
	{
		if (seName.Length > 0)
		{
		SoundManager.GetSePlayer().PlaySE(seName);
		}
		if (_commonDialog != null)
		{
		_commonDialog.Dismiss(true);
			_commonDialog = null;
		}
	}

	/// <summary>
	/// Loads the panel once and keeps it; if the prefab yields no object, nothing is shown.
	/// </summary>
	public void SetCardNumOverWarning()
	{
		if (_panelCardNumOver == null)
		{
			GameObject gameObject = NGUITools.AddChild(_nullCommonDialog, (GameObject)Resources.Load("2D/Prefab/Common/Panel_CardNumOver"));
			if (gameObject != null)
			{
				_panelCardNumOver = gameObject.GetComponent<PanelCardNumOver>();
			}
		}
		if (_panelCardNumOver != null)
		{
			_panelCardNumOver.Initialize();
			_panelCardNumOver.BringIn(delegate (PanelCardNumOver.ButtunType ret)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// A destroyed Unity object compares equal to null, so the callback stops here if
				// this component was destroyed while the panel was open.
				if (this == null)
				{
					return;
				}
				switch (ret)
				{
				case PanelCardNumOver.ButtunType.Compose:
					SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
					SequenceManager.ChangeSequence("Compose");
					break;
				case PanelCardNumOver.ButtunType.Alchemy:
					SequenceManager.ChangeSequence("Alchemy", TransitionType.FadeWait);
					break;
				case PanelCardNumOver.ButtunType.Expand:
					ExpandCardMaxNum();
					break;
				default:
					break;
				}
				// Every choice, including the default case, ends with the confirm sound and
				// dismissal. Clearing the reference makes the next warning load a new panel.
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				_panelCardNumOver.Dismiss(true);
				_panelCardNumOver = null;
			});
		}
	}
	
	/// <summary>
	/// Reuses any open dialog. The shop hint line is added only when purchasing is enabled, and the
	/// single OK button closes the dialog with a touch sound.
	/// </summary>
	private void ErrorStoneShortage()
	{
		CreateCommonDialog();
		string msg = "精霊石が足りません。";
		if ( DataManager.gameinfo.settings.purchase )
		{
			msg += "\n精霊石はショップにて購入できます。";
		}
		_commonDialog.SetCommonDialog(delegate (bool res)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}
				DismissCommonDialog("SE_TOUCH");
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false
		);

		_commonDialog.SetOKButtonTxt("OK");
	}
	
	/// <summary>
	/// Closes any common dialog first and loads the shop once. It then registers, by name, which
	/// method of this object the shop's close calls: ExpandCardMaxNum for card expansion and
	/// OnCoinShopClose for other modes.
	/// </summary>
	private void CoinShop(CommonStatusCheck.CoinShopMode mode)
	{
		DismissCommonDialog();
		if (_panelCoinShop == null )
		{
			GameObject gameObject = NGUITools.AddChild(_nullCommonDialog, (GameObject)Resources.Load("2D/Prefab/Shop/Null_CoinShop"));
			_panelCoinShop = gameObject.GetComponent<PanelCoinShop>();
		}
		if (mode == CommonStatusCheck.CoinShopMode.MODE_CARD_EXPAND)
		{
			_panelCoinShop.setCloseCallback(gameObject, "ExpandCardMaxNum");
		}
		else
		{
			_panelCoinShop.setCloseCallback(gameObject, "OnCoinShopClose");
		}
		_panelCoinShop.BringIn();
		_modeCoinShop = mode;
	}

	private void OnCoinShopClose()
	{
	}

	//アルカナ所持枠拡張
	private void ExpandCardMaxNum()
	{
		CreateCommonDialog();
		// Zero or fewer stones ends the method here with either a purchase offer or the shortage
		// message, so the confirmation below always has a stone to spend.
		int soulStone = DataManager.user.player.soulStone;
		if (soulStone <= 0)
		{
			if (DataManager.gameinfo.settings.purchase)
			{
				_commonDialog.SetCommonDialog(delegate (bool ret)
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}
					DismissCommonDialog();
					if (ret)
					{
						SoundManager.GetSePlayer().PlaySE("SE_FIX");
						CoinShop(CommonStatusCheck.CoinShopMode.MODE_CARD_EXPAND);
					}
					else
					{
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					}
				}, PanelCommonDialog.TitleType.None, string.Empty, "精霊石が足りません。\n精霊石を購入しますか？", true, true);
				_commonDialog.SetOKButtonTxt("はい");
				_commonDialog.SetCancelButtonTxt("いいえ");
			}
			else
			{
				ErrorStoneShortage();
			}
			return;
		}

		int cardMax = DataManager.user.player.cardMax;
		// The +5 only fills the message, so 100 shows as 100 → 105. The success dialog reads
		// cardMax again after the server call.
		int num = cardMax + 5;
		string msg = string.Concat(new object[]
		{
			NGUIFontColorTag.green,
			"精霊石[-]１個を使用して\nアルカナ所持枠を拡張します\n",
			cardMax,
			"枚\u3000→\u3000",
			NGUIFontColorTag.red,
			num,
			"枚[-]\n（所持精霊石 ",
			soulStone,
			"個）\n\nよろしいですか？"
		});
		_commonDialog.SetCommonDialog(delegate (bool sel)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			DismissCommonDialog();
			if (sel)
			{
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				// The progress icon is hidden first thing in the request callback, before the
				// destroyed-object check, so it goes away even if this component is gone.
				SequenceManager.ShowProgressIcon(true);
				DataManager.accessor.extendCardBox(delegate (DP_RESULT res)
				{
					SequenceManager.ShowProgressIcon(false);
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}
					if (res == DP_RESULT.OK)
					{
						CreateCommonDialog();
						_commonDialog.SetCommonDialog(delegate (bool r)
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}
							DismissCommonDialog();
						}, PanelCommonDialog.TitleType.None, string.Empty, "アルカナ所持枠を最大" + DataManager.user.player.cardMax + "枚まで拡張しました！", true, false);
						_commonDialog.SetOKButtonTxt("OK");
					}
					else if (res == DP_RESULT.ERR_USER_OVER_CARD_MAX_LIMIT)
					{
						// The over-limit result reuses msg, and its OK button goes straight to
						// composing. Any result other than OK or this error is reported as a stone
						// shortage.
						msg = "アルカナ所持枠が上限を超えています。\n\n";
						msg += "合成/売却をしてアルカナを減らしてください";
						CreateCommonDialog();
						_commonDialog.SetCommonDialog(delegate (bool ret)
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}
							DismissCommonDialog();
							SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
							SequenceManager.ChangeSequence("Compose");
						}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
						_commonDialog.SetOKButtonTxt("合成/売却");
					}
					else
					{
						ErrorStoneShortage();
					}
				});
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
		_commonDialog.SetOKButtonTxt("拡張する");
		_commonDialog.SetCancelButtonTxt("やめる");
	}


		/**
		_commonDialog
		外部からは触らない
		*/
		private PanelCommonDialog	_commonDialog = null;
		
		/// <summary>
		/// Loaded on the first CoinShop call and kept for later openings.
		/// </summary>
		private PanelCoinShop _panelCoinShop = null;
		
		/// <summary>
		/// Holds the warning panel from its load until the player picks a button.
		/// </summary>
		private PanelCardNumOver _panelCardNumOver = null;
		
		private CommonStatusCheck.CoinShopMode _modeCoinShop = CommonStatusCheck.CoinShopMode.MODE_STAMINA;
	
	
		/**
		-----------------------------
			Attach prefab nulls
		-----------------------------
		*/
		public GameObject	_nullCommonDialog	= null;
		
}
