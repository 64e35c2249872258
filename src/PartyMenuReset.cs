/*
 * Drives a reset screen that removes every member from one party after the user confirms. SetData
 * shows the party's members and supporters, a caution text and the party name. It also queues icon
 * loads, which Update finishes by polling setCharaIcon every frame. OK sends a Clear message
 * carrying the party index to the parent object, and Cancel returns to the Top window; both are
 * guarded by _decide so only the first press counts.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyMenuReset : MonoBehaviour
{
	public enum WindowType{
		Top = 0,
		Rename = 1,
		Reset = 2,
		Copy = 3,
	};

	public UITexture[] _charaIcon			= null;
	public UITexture[] _supporterIcon		= null;
	
	public UISprite[] _jobPanel				= null;
	public UISprite[] _jobPanelSub			= null;
	public UISprite[] _jobIcon				= null;
	public UISprite[] _jobIconSub			= null;
	public UILabel[] _txtLevel				= null;
	public UILabel[] _txtLevelSub			= null;

	public GameObject _nullMainIcon			= null;
	public UILabel _leaderLabel				= null;
	
	public UILabel _txtCaution				= null;
	
	public UIButton[] _buttons;
	
	public UILabel _txtPartyName			= null;
	
	private int		_partyIndex				= 0;
	private PartyManager _partyManager		= null;
	
	private GameObject _parentObj			= null;
	
	/// <summary>
	/// Set by OK and Cancel so that only the first press is acted on. Initialize clears it.
	/// </summary>
	private bool	_decide					= false;
	
	/// <summary>
	/// Pending icon names in the same order as the icon arrays: main members, then sub members. An
	/// entry is nulled once its texture has been applied.
	/// </summary>
	private List<string> _spriteName		= new List<string>();
	private List<string> _spriteSupName		= new List<string>();
	
	void Awake(){
		_parentObj		= null;
	}
	
	void Update(){
		if(SequenceManager.IsAndroidBack() == true &&
		   SequenceManager.GetBlockFlag() == false &&
		   SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max
		){
			Cancel();
		}
		
		// Icons load asynchronously, so both pending lists are polled every frame until they are
		// emptied.
		setCharaIcon(_spriteName,_charaIcon);
		setCharaIcon(_spriteSupName,_supporterIcon);
	}

	/// <summary>
	/// All buttons start disabled and stay that way until setEnableButton(true) is called.
	/// </summary>
	public void Initialize(GameObject parent,PartyManager manager,PanelPartyList partyList,int partyIdx){
		
		_parentObj		= parent;
		_partyManager	= manager;
		_partyIndex		= partyIdx;

		_decide			= false;
		
		for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
			_buttons[bIdx].isEnabled = false;
		}
		
		SetData();
	}

	private void SetData(){
		long[] mainParty		= _partyManager.GetMainMemberArray(_partyIndex);
		long[] subParty			= _partyManager.GetSubMemberArray(_partyIndex);
		
		long[] mainSupParty		= _partyManager.GetSupMainMemberArray(_partyIndex);
		long[] subSupParty		= _partyManager.GetSupSubMemberArray(_partyIndex);
		
		_txtCaution.text = string.Empty;
		// For the main party, the caution adds a red line saying the leader cannot be removed, and
		// the main marker is shown.
		if(_partyIndex == _partyManager.MainPartyIdx) {
			_txtCaution.text = "選択中のパーティを全員はずします\n";
			// The colour tag opens a coloured run and NGUI's "[-]" closes it, so only this line is
			// red.
			_txtCaution.text += NGUIFontColorTag.red + "※リーダーのみ、はずせません。[-]\n";
			_txtCaution.text += "よろしいですか？";

			_nullMainIcon.SetActive(true);

			_leaderLabel.text = "LEADER";
		}
		else {
			_txtCaution.text = "選択中のパーティを全員はずします\n";
			_txtCaution.text += "よろしいですか？";

			_nullMainIcon.SetActive(false);

			_leaderLabel.text = "1st";
		}
		
		// Each main slot adds one icon name, or an empty string if the slot has no card, so the
		// list index matches the icon index.
		for(int mainIdx = 0;mainIdx < mainParty.Length;mainIdx++){
			CardInfo ci			= DataManager.user.player.GetCardInfoByIndex(mainParty[mainIdx]);
			
			int cardId			= DataManager.user.player.GetCardIDByIndex(mainParty[mainIdx]);
			
			if(cardId > 0){
				// Card 42 produces the name "cha_2d_icon_00042"; the ID is padded to five digits.
				_spriteName.Add(string.Format("cha_2d_icon_{0:D5}",cardId));
			}
			else{
				_spriteName.Add(string.Empty);
			}
			
			// A missing character entry gives the default job panel, a hidden job icon and an
			// empty level label.
			charaParameter cp = DataManager.chara.get(cardId);
			if(cp != null){
				int jobId = (int)cp.jobtype;
				_jobPanel[mainIdx].spriteName = PanelPartyMenu._jobPanelTable[jobId];
				
				_jobIcon[mainIdx].spriteName = PanelPartyMenu._jobIconTable[jobId];
				_jobIcon[mainIdx].MakePixelPerfect();
				
				_txtLevel[mainIdx].text = ci.lv.ToString();
			}
			else{
				_jobPanel[mainIdx].spriteName = PanelPartyMenu._jobPanelDefault;
				_jobIcon[mainIdx].cachedGameObject.SetActive(false);
				
				_txtLevel[mainIdx].text = string.Empty;
			}
		}
		// Sub members are appended after the main members, so their icon indexes start at the main
		// array's length.
		for(int subIdx = 0;subIdx < subParty.Length;subIdx++){
			CardInfo ci			= DataManager.user.player.GetCardInfoByIndex(subParty[subIdx]);
			
			int cardId			= DataManager.user.player.GetCardIDByIndex(subParty[subIdx]);
			
			if(cardId > 0){
				_spriteName.Add(string.Format("cha_2d_icon_{0:D5}",cardId));
			}
			else{
				_spriteName.Add(string.Empty);
			}
			
			charaParameter cp = DataManager.chara.get(cardId);
			if(cp != null){
				int jobId = (int)cp.jobtype;
				_jobPanelSub[subIdx].spriteName = PanelPartyMenu._jobPanelTable[jobId];
				
				_jobIconSub[subIdx].spriteName = PanelPartyMenu._jobIconTable[jobId];
				_jobIconSub[subIdx].MakePixelPerfect();
				
				_txtLevelSub[subIdx].text = ci.lv.ToString();
			}
			else{
				_jobPanelSub[subIdx].spriteName = PanelPartyMenu._jobPanelDefault;
				_jobIconSub[subIdx].cachedGameObject.SetActive(false);
				
				_txtLevelSub[subIdx].text = string.Empty;
			}
		}
		
		for(int mainSupIdx = 0;mainSupIdx < mainSupParty.Length;mainSupIdx++){
			int cardId = DataManager.user.player.GetCardIDByIndex(mainSupParty[mainSupIdx]);
			if(cardId > 0){
				_spriteSupName.Add(string.Format("cha_2d_icon_{0:D5}",cardId));
			}
			else{
				_spriteSupName.Add(string.Empty);
			}
		}
		for(int subSupIdx = 0;subSupIdx < subSupParty.Length;subSupIdx++){
			int cardId = DataManager.user.player.GetCardIDByIndex(subSupParty[subSupIdx]);
			if(cardId > 0){
				_spriteSupName.Add(string.Format("cha_2d_icon_{0:D5}",cardId));
			}
			else{
				_spriteSupName.Add(string.Empty);
			}
		}
		
		#region キャラクターアイコンの初期化
		// Textures are requested only for non-empty names, and setCharaIcon picks them up in later
		// frames.
		for(int charaIdx = 0;charaIdx < _spriteName.Count;charaIdx++){
			if(_spriteName[charaIdx] != null && _spriteName[charaIdx].Length > 0){
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D),"Bundle/Card_Icon",_spriteName[charaIdx]);
			}
		}
		for(int charaIdx = 0;charaIdx < _spriteSupName.Count;charaIdx++){
			if(_spriteSupName[charaIdx] != null && _spriteSupName[charaIdx].Length > 0){
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D),"Bundle/Card_Icon",_spriteSupName[charaIdx]);
			}
		}
		
		// Blank placeholders are shown until each requested texture has been loaded.
		for(int iconIdx = 0;iconIdx < _charaIcon.Length;iconIdx++){
			_charaIcon[iconIdx].mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}
		
		for(int iconIdx = 0;iconIdx < _supporterIcon.Length;iconIdx++){
			_supporterIcon[iconIdx].mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}
		#endregion
		
		_txtPartyName.text = PartyManager.GetPartyName((PartyManager.PartyType)(SeqParty._isConquestParty ? 1 : 0),_partyIndex);
	}
	
	public void setEnableButton(bool flag){
		if(flag){
			for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
				_buttons[bIdx].isEnabled = true;
			}
		}
		else{
			for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
				_buttons[bIdx].isEnabled = false;
			}
		}
	}
	
	/// <summary>
	/// The parent receives the party index and performs the reset; this menu changes no party data
	/// itself.
	/// </summary>
	void OK(){
		if(_decide){
			return;
		}
		
		_decide = true;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
		_parentObj.SendMessage("Clear",_partyIndex);
	}
	
	void Cancel(){
		if(_decide){
			return;
		}
		
		_decide = true;

		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_parentObj.SendMessage("setNextScene",PanelPartyMenu.WindowType.Top);
	}
	
	/// <summary>
	/// Applies each texture that has finished loading and nulls its entry, and nulls empty entries
	/// at once. When no entry remains it clears the list, so later frames do nothing.
	/// </summary>
	private void setCharaIcon(List<string> spriteName,UITexture[] charaIcon){
		if(spriteName != null && spriteName.Count > 0){
			for(int charaIdx = 0;charaIdx < spriteName.Count;charaIdx++){
				if(spriteName[charaIdx] != null && spriteName[charaIdx].Length > 0){
					Texture2D tex = null;
					tex = AssetBundleManager.Get().GetObject(typeof(Texture2D),spriteName[charaIdx]) as Texture2D;
					
					if(tex != null){
						charaIcon[charaIdx].enabled = false;
						charaIcon[charaIdx].mainTexture = tex;
						charaIcon[charaIdx].enabled = true;
						spriteName[charaIdx] = null;
					}
				}
				else{
					spriteName[charaIdx] = null;
				}
			}
			
			bool allClear = true;
			for(int charaIdx = 0;charaIdx < spriteName.Count;charaIdx++){
				if(spriteName[charaIdx] != null){
					allClear = false;
					break;
				}
			}
			if(allClear){
				spriteName.Clear();
			}
		}	
	}
}
