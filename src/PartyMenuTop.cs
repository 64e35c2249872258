/*
 * Drives the top-level party menu: it holds the action buttons (rename, reset, copy, set-as-main,
 * cancel and item use) for the party shown in an embedded party list. Initialize must run first.
 * It stores the parent panel and party manager, preloads card icon textures and leaves every
 * button disabled until setEnableButton(true) is called. Update then tracks the page shown in
 * _partyList each frame, refreshing the name and page labels and re-evaluating the main-party,
 * reset and item buttons. Button handlers report back to the parent object through SendMessage,
 * and the _decide flag blocks a second action until it is cleared again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyMenuTop : MonoBehaviour
{
	/// <summary>
	/// Buttons start disabled and the parent is cleared so nothing can be pressed before Initialize
	/// supplies the parent and manager.
	/// </summary>
	private void Awake()
	{
		this._parentObj = null;
		for (int i = 0; i < this._buttons.Length; i++)
		{
			this._buttons[i].isEnabled = false;
		}
	}

	private void Update()
	{
		// Back is handled only when no blocking flag is set and the loading transition has reached
		// its Max state. It is also skipped while the item-use window or its confirmation window
		// is open on the parent's SeqParty.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			if (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)
			{
				bool flag = false;
				PanelPartyMenu panelPartyMenu = this._parentObj.GetComponent<PanelPartyMenu>();
				if (panelPartyMenu != null)
				{
					SeqParty seqParty = panelPartyMenu.GetSeqParty();
					if (seqParty != null)
					{
						if (seqParty.IsOpenUseItemWindow())
						{
							flag = true;
						}
						if (seqParty.IsOpenUseItemConfirmWindow())
						{
							flag = true;
						}
					}
				}
				if (!flag)
				{
					this.Back();
				}
			}
		}
		// The left and right arrows are forced visible whenever a party list is assigned.
		if (this._partyList != null)
		{
			if (!this._arrowL.activeSelf)
			{
				this._arrowL.SetActive(true);
			}
			if (!this._arrowR.activeSelf)
			{
				this._arrowR.SetActive(true);
			}
		}
		// The labels are refreshed only when the list's page differs from the cached index. For
		// example, moving to index 2 would show "3/10" if _maxPartySetNum were 10.
		if (this._partyList != null && this._partyList.getCurrentPartyIndex() != this._partyIndex)
		{
			this._partyIndex = this._partyList.getCurrentPartyIndex();
			this._txtPartyName.text = PartyManager.GetPartyName(SeqParty._isConquestParty ? PartyManager.PartyType.Conquest : PartyManager.PartyType.Normal, this._partyIndex);
			int num = this._partyIndex + 1;
			this._txtPartyPage.text = num + "/" + PartyManager._maxPartySetNum;
		}
		// Index 3 matches ButtonType.Main. For conquest parties the button is hidden outright. For
		// the current main party it is disabled and the main icon is shown. Otherwise it is
		// enabled only when the first main slot is not -1.
		if (SeqParty._isConquestParty)
		{
			this._buttons[3].cachedGameObject.SetActive(false);
		}
		else if (this._partyIndex == this._partyManager.MainPartyIdx)
		{
			this._buttons[3].isEnabled = false;
			this._nullMainIcon.SetActive(true);
		}
		else
		{
			long[] mainMemberArray = this._partyManager.GetMainMemberArray(this._partyIndex);
			long[] subMemberArray = this._partyManager.GetSubMemberArray(this._partyIndex);
			if (this._partyIndex != this._partyManager.MainPartyIdx && mainMemberArray[0] == -1L)
			{
				this._buttons[3].isEnabled = false;
				this._nullMainIcon.SetActive(false);
			}
			else
			{
				this._buttons[3].isEnabled = true;
				this._nullMainIcon.SetActive(false);
			}
		}
		// Index 1 matches ButtonType.Reset and is disabled when getCurrentPartyNum finds no
		// members.
		if (this.getCurrentPartyNum() == 0)
		{
			this._buttons[1].isEnabled = false;
		}
		else
		{
			this._buttons[1].isEnabled = true;
		}
		// The six cost-up items are summed. This per-frame check can only disable the Item button,
		// while enabling it is left to setEnableButton(true).
		int costUpItemNum = DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_01);
		costUpItemNum += DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_02);
		costUpItemNum += DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_03);
		costUpItemNum += DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_01);
		costUpItemNum += DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_02);
		costUpItemNum += DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_03);
		if (costUpItemNum == 0)
		{
			this._buttons[(int)PartyMenuTop.ButtonType.Item].isEnabled = false;
		}
	}

	/// <summary>
	/// Builds texture names for every party's main, sub and support slots and queues each non-empty
	/// one on the Card_Icon bundle. Slots without a positive card id add an empty string, so list
	/// positions stay aligned with slots, and these empty entries are skipped when loading.
	/// </summary>
	private void PreDataLoad()
	{
		for (int i = 0; i < PartyManager._maxPartySetNum; i++)
		{
			long[] mainMemberArray = this._partyManager.GetMainMemberArray(i);
			long[] subMemberArray = this._partyManager.GetSubMemberArray(i);
			long[] supMainMemberArray = this._partyManager.GetSupMainMemberArray(i);
			long[] supSubMemberArray = this._partyManager.GetSupSubMemberArray(i);
			for (int j = 0; j < mainMemberArray.Length; j++)
			{
				CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(mainMemberArray[j]);
				int cardId = DataManager.user.player.GetCardIDByIndex(mainMemberArray[j]);
				if (cardId > 0)
				{
					// D5 pads the id to five digits, so card id 123 becomes "cha_2d_icon_00123".
					this._spriteName.Add(string.Format("cha_2d_icon_{0:D5}", cardId));
				}
				else
				{
					this._spriteName.Add(string.Empty);
				}
			}
			for (int k = 0; k < subMemberArray.Length; k++)
			{
				CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(subMemberArray[k]);
				int cardId = DataManager.user.player.GetCardIDByIndex(subMemberArray[k]);
				if (cardId > 0)
				{
					this._spriteName.Add(string.Format("cha_2d_icon_{0:D5}", cardId));
				}
				else
				{
					this._spriteName.Add(string.Empty);
				}
			}
			for (int l = 0; l < supMainMemberArray.Length; l++)
			{
				int cardId = DataManager.user.player.GetCardIDByIndex(supMainMemberArray[l]);
				if (cardId > 0)
				{
					this._spriteSupName.Add(string.Format("cha_2d_icon_{0:D5}", cardId));
				}
				else
				{
					this._spriteSupName.Add(string.Empty);
				}
			}
			for (int m = 0; m < supSubMemberArray.Length; m++)
			{
				int cardId = DataManager.user.player.GetCardIDByIndex(supSubMemberArray[m]);
				if (cardId > 0)
				{
					this._spriteSupName.Add(string.Format("cha_2d_icon_{0:D5}", cardId));
				}
				else
				{
					this._spriteSupName.Add(string.Empty);
				}
			}
			for (int n = 0; n < this._spriteName.Count; n++)
			{
				if (this._spriteName[n] != null && this._spriteName[n].Length > 0)
				{
					AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", this._spriteName[n]);
				}
			}
			for (int num = 0; num < this._spriteSupName.Count; num++)
			{
				if (this._spriteSupName[num] != null && this._spriteSupName[num].Length > 0)
				{
					AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", this._spriteSupName[num]);
				}
			}
		}
	}

	/// <summary>
	/// Sets up the state that Update and the handlers depend on, clears _decide, and fills the
	/// labels for the starting party. PreDataLoad is called here because it needs _partyManager to
	/// be set. The call ends with every button disabled.
	/// </summary>
	public void Initialize(GameObject parent, PartyManager manager, PanelPartyList partyList, int partyIdx)
	{
		this._parentObj = parent;
		this._partyManager = manager;
		this._decide = false;
		this._partyIndex = partyIdx;
		this._txtPartyName.text = PartyManager.GetPartyName(SeqParty._isConquestParty ? PartyManager.PartyType.Conquest : PartyManager.PartyType.Normal, this._partyIndex);
		if (this._partyIndex == this._partyManager.MainPartyIdx)
		{
			this._nullMainIcon.SetActive(true);
		}
		else
		{
			this._nullMainIcon.SetActive(false);
		}
		this.PreDataLoad();
		int num = this._partyIndex + 1;
		this._txtPartyPage.text = num + "/" + PartyManager._maxPartySetNum;
		// The embedded list is given this object as its owner plus the partyList passed in.
		this._partyList.Initialize(base.gameObject, this._partyManager, partyList, this._partyIndex);
		this.setEnableButton(false);
	}

	/// <summary>
	/// With true, each button's enable state is computed from the current party; with false, every
	/// button is disabled.
	/// </summary>
	public void setEnableButton(bool flag)
	{
		if (flag)
		{
			for (int i = 0; i < this._buttons.Length; i++)
			{
				// The main button is off for the party that is already main, and off when the
				// first main slot is -1.
				if (i == 3)
				{
					if (this._partyIndex == this._partyManager.MainPartyIdx)
					{
						this._buttons[i].isEnabled = false;
					}
					else if (this._partyManager.GetMainMemberArray(this._partyIndex)[0] == -1L)
					{
						this._buttons[i].isEnabled = false;
					}
					else
					{
						this._buttons[i].isEnabled = true;
					}
				}
				else if (i == 1)
				{
					// Reset stays available unless both the first main slot and the first sub slot
					// are -1.
					if (this._partyManager.GetMainMemberArray(this._partyIndex)[0] == -1L && this._partyManager.GetSubMemberArray(this._partyIndex)[0] == -1L)
					{
						this._buttons[i].isEnabled = false;
					}
					else
					{
						this._buttons[i].isEnabled = true;
					}
				}
				else if (i == (int)PartyMenuTop.ButtonType.Item)
				{
					this._buttons[(int)PartyMenuTop.ButtonType.Item].cachedGameObject.SetActive(true);
					int num = DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_01);
					num += DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_02);
					num += DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_03);
					num += DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_01);
					num += DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_02);
					num += DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_03);
					if (num > 0)
					{
						this._buttons[(int)PartyMenuTop.ButtonType.Item].isEnabled = true;
					}
					else
					{
						this._buttons[(int)PartyMenuTop.ButtonType.Item].isEnabled = false;
					}
				}
				else
				{
					this._buttons[i].isEnabled = true;
				}
			}
		}
		else
		{
			for (int j = 0; j < this._buttons.Length; j++)
			{
				this._buttons[j].isEnabled = false;
			}
		}
	}

	/// <summary>
	/// Rename, Reset, Copy and Back set _decide before acting, so repeated taps are ignored until
	/// Initialize or the dialog callback clears it.
	/// </summary>
	private void Rename()
	{
		if (this._decide)
		{
			return;
		}
		this._decide = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._parentObj.SendMessage("setNextScene", PanelPartyMenu.WindowType.Rename);
	}

	private void Reset()
	{
		if (this._decide)
		{
			return;
		}
		this._decide = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		long[] mainMemberArray = this._partyManager.GetMainMemberArray(this._partyIndex);
		long[] subMemberArray = this._partyManager.GetSubMemberArray(this._partyIndex);
		// For the main party with the second main slot and the first sub slot both -1, a
		// one-button message dialog is shown instead of opening the reset window. Before that, the
		// panel's local y is moved to 0.
		if (this._partyIndex == this._partyManager.MainPartyIdx && mainMemberArray[1] == -1L && subMemberArray[0] == -1L)
		{
			Vector3 localPosition = base.transform.localPosition;
			localPosition.y = 0f;
			base.transform.localPosition = localPosition;
			this.CreateCommonDialog();
			this._commonDialog.SetCommonDialog(delegate(bool res)
			{
				// The callback clears _decide whether or not OK was pressed. On OK it dismisses
				// the dialog and nulls the reference, so IsCommonDialog returns false afterwards.
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}
				this._decide = false;
				if (res)
				{
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					if (this._commonDialog != null)
					{
						this._commonDialog.Dismiss(true);
						this._commonDialog = null;
					}
					this._decide = false;
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, "リーダーは外せません", true, false);
			this._commonDialog.SetOKButtonTxt("OK");
		}
		else
		{
			this._parentObj.SendMessage("setNextScene", PanelPartyMenu.WindowType.Reset);
		}
	}

	private void Copy()
	{
		if (this._decide)
		{
			return;
		}
		this._decide = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._parentObj.SendMessage("setNextScene", PanelPartyMenu.WindowType.Copy);
	}

	/// <summary>
	/// Here the button's own enabled state is the guard instead of _decide. It is switched off
	/// before the message is sent, so a second tap returns early.
	/// </summary>
	private void SetMainParty()
	{
		if (this._buttons[3].isEnabled)
		{
			this._buttons[3].isEnabled = false;
		}
		else
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._parentObj.SendMessage("SetMainParty", this._partyIndex);
	}

	private void Back()
	{
		if (this._decide)
		{
			return;
		}
		this._decide = true;
		this._parentObj.SendMessage("Close", this._partyIndex);
	}

	public int getCurrentPartyIdx()
	{
		return this._partyIndex;
	}

	/// <summary>
	/// Counts main slots holding a positive value, plus the first sub slot only. This count decides
	/// whether Update enables the Reset button.
	/// </summary>
	private int getCurrentPartyNum()
	{
		int count = 0;
		long[] mainMemberArray = this._partyManager.GetMainMemberArray(this._partyIndex);
		long[] subMemberArray = this._partyManager.GetSubMemberArray(this._partyIndex);
		if (mainMemberArray != null)
		{
			for (int i = 0; i < mainMemberArray.Length; i++)
			{
				if (mainMemberArray[i] > 0L)
				{
					count++;
				}
			}
		}
		if (subMemberArray != null)
		{
			int subIdx = 0;
			if (subIdx < subMemberArray.Length && subMemberArray[subIdx] > 0L)
			{
				count++;
			}
		}
		return count;
	}

	public void SetLeaderLabel()
	{
		this._partyList.SetLeaderLabel();
	}

	public void SetCostInfo()
	{
		this._partyList.SetCostInfo();
	}

	/// <summary>
	/// The dialog root is looked up by name once and cached. The prefab is instantiated as its
	/// child only when no dialog currently exists, so repeated calls reuse the open dialog.
	/// </summary>
	private void CreateCommonDialog()
	{
		if (this._nullCommonDialog == null)
		{
			this._nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}
		if (this._commonDialog == null)
		{
			GameObject gameObject = NGUITools.AddChild(this._nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			this._commonDialog = gameObject.GetComponent<PanelCommonDialog>();
		}
	}

	public bool IsCommonDialog()
	{
		return this._commonDialog != null;
	}

	/// <summary>
	/// No _decide guard applies here, and the parent receives the "UseItem" message with no
	/// argument.
	/// </summary>
	private void UseItem()
	{
		this._parentObj.SendMessage("UseItem");
	}

	/// <summary>
	/// The party list supplies the current page index polled by Update and forwards the leader and
	/// cost label calls.
	/// </summary>
	public PanelPartyCopyList _partyList;

	public GameObject _arrowL;

	public GameObject _arrowR;

	public GameObject _nullMainIcon;

	public UILabel _titleName;

	/// <summary>
	/// Indexed by ButtonType order. Code uses index 1 for Reset, 3 for Main and ButtonType.Item for
	/// index 5.
	/// </summary>
	public UIButton[] _buttons;

	public UILabel _txtPartyName;

	public UILabel _txtPartyPage;

	private GameObject _nullCommonDialog;

	private PanelCommonDialog _commonDialog;

	private int _partyIndex;

	private PartyManager _partyManager;

	private GameObject _parentObj;

	private bool _isInitDrum;

	/// <summary>
	/// Set when a one-shot action starts, and cleared by Initialize and by the reset dialog
	/// callback.
	/// </summary>
	private bool _decide;

	private List<string> _spriteName = new List<string>();

	private List<string> _spriteSupName = new List<string>();

	/// <summary>
	/// The numeric order must match the _buttons array, since buttons are addressed both by these
	/// values and by raw indices.
	/// </summary>
	public enum ButtonType
	{
		Rename,
		Reset,
		Copy,
		Main,
		Cancel,
		Item
	}
}
