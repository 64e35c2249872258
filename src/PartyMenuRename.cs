/*
 * Drives a rename screen for one party. It shows the party's members and supporters with job,
 * level and icon, and an input field holding the party name. SetData builds the member display and
 * queues icon loads. Update then polls for the loaded textures, and it keeps the OK button enabled
 * only while the typed name differs from the name captured at setup. OK saves the new name through
 * PartyManager and sends a Rename message to the parent; Cancel returns to the Top window.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyMenuRename : MonoBehaviour
{
	/// <summary>
	/// Values index into _buttons, so the OK button must be at slot 0 and Cancel at slot 1.
	/// </summary>
	public enum ButtonType
	{
		OK = 0,
		Cancel = 1,
	};

	public UITexture[] _charaIcon			= null;
	public UITexture[] _supporterIcon		= null;

	public UISprite[] _jobPanel				= null;
	public UISprite[] _jobPanelSub			= null;
	public UILabel[] _txtLevel				= null;

	public UISprite[] _jobIcon				= null;
	public UISprite[] _jobIconSub			= null;
	public UILabel[] _txtLevelSub			= null;

	public UILabel _titleName				= null;

	public UIButton[] _buttons;

	public UILabel _inputName				= null;

	public UILabel _leaderLabel				= null;

	public UIInput _input					= null;

	private int		_partyIndex				= 0;
	private PartyManager _partyManager		= null;

	/// <summary>
	/// The party name as it was when SetData ran. isNameChange compares against it to decide
	/// whether OK can be pressed.
	/// </summary>
	private string _initName				= string.Empty;
	
	private GameObject _parentObj			= null;
	
	private bool	_decide					= false;

	/// <summary>
	/// Pending icon names. Main members come first, then sub members. Each position matches the
	/// icon slot with the same index, and an entry becomes null once that slot is done.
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

		// Icons arrive asynchronously from the asset bundle, so both lists are polled every frame
		// until they are emptied.
		setCharaIcon(_spriteName,_charaIcon);
		setCharaIcon(_spriteSupName,_supporterIcon);

		#region 決定ボタンの有効無効
		// The OK button is enabled only while the name differs from the starting name, and the
		// button's state is written only when it actually changes.
		if(isNameChange()){
			if(!_buttons[(int)ButtonType.OK].isEnabled){
				_buttons[(int)ButtonType.OK].isEnabled = true;
			}
		}
		else{
			if(_buttons[(int)ButtonType.OK].isEnabled){
				_buttons[(int)ButtonType.OK].isEnabled = false;
			}
		}
		#endregion
	}

	public void Initialize(GameObject parent,PartyManager manager,PanelPartyList partyList,int partyIdx){
		
		_parentObj		= parent;
		_partyManager	= manager;
		_partyIndex		= partyIdx;

		_decide			= false;

		for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
			_buttons[bIdx].isEnabled = false;
		}

		// The label reads "LEADER" for the main party and "1st" for any other party.
		if(_partyIndex == _partyManager.MainPartyIdx) {
			_leaderLabel.text = "LEADER";
		}
		else {
			_leaderLabel.text = "1st";
		}
		
		SetData();
	}

	/// <summary>
	/// Reads the four member arrays of _partyIndex and fills the job panels, job icons and levels.
	/// It records icon names and requests their textures, then shows blank placeholders until
	/// setCharaIcon swaps in the loaded textures.
	/// </summary>
	private void SetData(){
		long[] mainParty		= _partyManager.GetMainMemberArray(_partyIndex);
		long[] subParty			= _partyManager.GetSubMemberArray(_partyIndex);

		long[] mainSupParty		= _partyManager.GetSupMainMemberArray(_partyIndex);
		long[] subSupParty		= _partyManager.GetSupSubMemberArray(_partyIndex);
		
		for(int mainIdx = 0;mainIdx < mainParty.Length;mainIdx++){
			CardInfo ci			= DataManager.user.player.GetCardInfoByIndex(mainParty[mainIdx]);

			int cardId			= DataManager.user.player.GetCardIDByIndex(mainParty[mainIdx]);

			// Icon names pad the card ID to five digits: card 42 becomes "cha_2d_icon_00042". An
			// empty slot adds an empty string so that later indexes stay aligned.
			if(cardId > 0){
				_spriteName.Add(string.Format("cha_2d_icon_{0:D5}",cardId));
			}
			else{
				_spriteName.Add(string.Empty);
			}

			// A card with no character data gets the default panel, a hidden job icon and no level
			// text.
			charaParameter cp = DataManager.chara.get(cardId);
			if(cp != null){
				_jobIcon[mainIdx].cachedGameObject.SetActive(true);
				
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
		// Sub members are appended after the main members. If the main array has 3 slots, the
		// first sub member therefore uses icon index 3.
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
				_jobIconSub[subIdx].cachedGameObject.SetActive(true);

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
		// Load requests are issued only for non-empty names; empty slots keep the blank texture.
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

		// Every icon first shows the blank texture so that no slot displays a stale image while
		// loading.
		for(int iconIdx = 0;iconIdx < _charaIcon.Length;iconIdx++){
			_charaIcon[iconIdx].mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}

		for(int iconIdx = 0;iconIdx < _supporterIcon.Length;iconIdx++){
			_supporterIcon[iconIdx].mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}
		#endregion

		_inputName.text	= PartyManager.GetPartyName((PartyManager.PartyType)(SeqParty._isConquestParty ? 1 : 0),_partyIndex);
		// Captured after the label is filled, so the OK button starts disabled.
		_initName		= _inputName.text;
	}

	/// <summary>
	/// When enabling, OK follows the same name-changed rule as Update, while Cancel and the input
	/// field are enabled unconditionally. Disabling turns off every button and the input field.
	/// </summary>
	public void setEnableButton(bool flag){
		if(flag){
			#region 決定ボタンの有効無効
			if(isNameChange()){
				if(!_buttons[(int)ButtonType.OK].isEnabled){
					_buttons[(int)ButtonType.OK].isEnabled = true;
				}
			}
			else{
				if(_buttons[(int)ButtonType.OK].isEnabled){
					_buttons[(int)ButtonType.OK].isEnabled = false;
				}
			}
			#endregion
			_buttons[(int)ButtonType.Cancel].isEnabled = true;

			_input.enabled = true;
		}
		else{
			for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
				_buttons[bIdx].isEnabled = false;
			}
			
			_input.enabled = false;
		}
	}

	void OK(){
		if(_decide){
			return;
		}

		_decide = true;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// The name is saved before the parent is notified, so the parent's Rename handler sees the
		// new value.
		PartyManager.SetPartyName((PartyManager.PartyType)(SeqParty._isConquestParty ? 1 : 0),_partyIndex,_inputName.text);
		
		_parentObj.SendMessage("Rename");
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
	/// For each pending entry, it asks the asset bundle manager for the texture. Once the texture
	/// is found, it assigns it and nulls the entry. Empty entries are nulled at once. When every
	/// entry is null the list is cleared, which makes later calls return immediately.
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

	/// <summary>
	/// The comparison is ordinal and case-sensitive, so changing only the letter case counts as a
	/// change.
	/// </summary>
	private bool isNameChange(){
		bool ret = false;
		
		if(!_initName.Equals(_inputName.text)){
			ret = true;
		}
		
		return ret;
	}
}
