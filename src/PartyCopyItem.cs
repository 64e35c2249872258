/*
 * Shows one party's members as icons with job frames, level labels and a leader label, plus a cost
 * line when the parent is named "TopWindow". Initialize stores the parent, PartyManager and party
 * index, then SetData fills in frames and levels, collects icon names for main, sub and support
 * members, requests their loads and shows blank placeholders. Update then calls setCharaIcon every
 * frame to swap in loaded textures, and IsReady turns true once every main and sub icon is
 * resolved. OK and Cancel each send setNextScene with Top to the parent once and stop the polling.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyCopyItem : MonoBehaviour {
	public enum ButtonType
	{
		OK      = 0,
		Cancel  = 1
	}
	
	public	UITexture[]	_charaIcon		= null;
	public	UITexture[]	_supporterIcon	= null;
	
	public	UISprite[]	_jobPanel = null;
	public	UISprite[]	_jobPanelSub = null;
	public	UISprite[]	_jobIcon = null;
	public	UISprite[]	_jobIconSub = null;
	public	UILabel[]	_txtLevel = null;
	public	UILabel[]	_txtLevelSub = null;
	
	public	UILabel		_leaderLabel	= null;
	
	public	GameObject	_nullCostInfo	= null;
	public	UILabel		_textCost		= null;
	
	private int				_partyIndex		= 0;
	private	PartyManager	_partyManager	= null;
	
	private GameObject		_parentObj		= null;
	
	private bool _decide = false;
	
	private bool _isReady = false;
	
	/// <summary>
	/// Main member icon names followed by sub member names, indexed in step with _charaIcon.
	/// </summary>
	private List<string> _spriteName = new List<string> () ;
	/// <summary>
	/// Support main names followed by support sub names, indexed in step with _supporterIcon.
	/// </summary>
	private List<string> _spriteSupName = new List<string>();
	
	private bool	_isInit;
	
	private void Awake() {
		_isInit = false;
		
		_parentObj = null;
	}
	
	// Update is called once per frame
	private void Update () {
		
		// Nothing is polled before Initialize or after OK and Cancel clear _isInit.
		if (!_isInit) {
			return;
		}
		

		setCharaIcon(_spriteName, _charaIcon);
		setCharaIcon(_spriteSupName, _supporterIcon);
		
		// Readiness depends only on main and sub icons; support icons may still be loading. Once
		// set, it stays true until Initialize runs again.
		if (!_isReady && _spriteName.Count == 0) {
			_isReady = true;
		}
	}
	
	public void Initialize (GameObject parent, PartyManager manager, PanelPartyList partyList, int partyIdx) {
		_parentObj		= parent;
		_partyManager	= manager;
		_partyIndex		= partyIdx;
		
		_decide			= false;
		_isReady		= false;
		
		SetData ();
		
		_isInit			= true;
	}
	
	private void SetData () {
		// Text reads "cost/max", e.g. "45/60", with the max wrapped in a color tag while the
		// cost-up effect is active.
		if (_parentObj.name == "TopWindow") {
			_nullCostInfo.SetActive(true);
			
			string costInfoText = string.Empty;
			
			int playerCost = _partyManager.GetTotalPartyCost(_partyIndex);
			costInfoText += playerCost + "/";
			
			if(DataManager.user.player.onCostUpAffect){
				costInfoText += "[FF5050]" + DataManager.user.player.nowMaxCost() + "[-]";
			}else{
				costInfoText += DataManager.user.player.nowMaxCost();
			}
			
			_textCost.text = costInfoText;
		}
		else {
			_nullCostInfo.SetActive(false);
		}
		
		long[] mainMemberArray       = _partyManager.GetMainMemberArray(_partyIndex);
		long[] subMemberArray        = _partyManager.GetSubMemberArray(_partyIndex);
		long[] supportMemberMainArray   = _partyManager.GetSupMainMemberArray(_partyIndex);
		long[] supportMemberSubArray    = _partyManager.GetSupSubMemberArray(_partyIndex);
		
		
		_spriteName.Clear();
		for (int i = 0; i < mainMemberArray.Length; i++) {
			CardInfo info = DataManager.user.player.GetCardInfoByIndex(mainMemberArray[i]);
			// A positive cid gives a five-digit zero-padded name, e.g. 123 gives
			// cha_2d_icon_00123. Otherwise an empty entry keeps the list aligned with the icon
			// slots.
			int cid = DataManager.user.player.GetCardIDByIndex(mainMemberArray[i]);
			if (cid > 0) {
				_spriteName.Add(string.Format("cha_2d_icon_{0:D5}", cid));
			}
			else {
				_spriteName.Add(string.Empty);
			}
			
			
			// The job frame and icon come from PanelPartyMenu tables indexed by jobtype. Without
			// character data, the default frame is shown, the job icon is hidden and the level is
			// blank.
			charaParameter data = DataManager.chara.get(cid);
			
			if(data != null){
				int jobIdx = (int)data.jobtype;
			
				_jobPanel[i].spriteName			= PanelPartyMenu._jobPanelTable[jobIdx];
				_jobIcon[i].cachedGameObject.SetActive(true);
				_jobIcon[i].spriteName			= PanelPartyMenu._jobIconTable[jobIdx];
				_jobIcon[i].MakePixelPerfect();
	
				_txtLevel[i].text				= info.lv.ToString();
			}
			else{
				_jobPanel[i].spriteName			= PanelPartyMenu._jobPanelDefault;
				_jobIcon[i].cachedGameObject.SetActive(false);
				_txtLevel[i].text				= string.Empty;
			}
		}
		
		
		
		
		// Sub members are appended after the main members, so _charaIcon must hold the main slots
		// followed by the sub slots.
		for (int i = 0; i < subMemberArray.Length; i++) {
			CardInfo info = DataManager.user.player.GetCardInfoByIndex(subMemberArray[i]);
			int cid = DataManager.user.player.GetCardIDByIndex(subMemberArray[i]);
			if (cid > 0) {
				_spriteName.Add(string.Format("cha_2d_icon_{0:D5}", cid));
			}
			else {
				_spriteName.Add(string.Empty);
			}
			
			charaParameter data = DataManager.chara.get(cid);
			
			if(data != null){
				int jobIdx = (int)data.jobtype;
			
				_jobPanelSub[i].spriteName		= PanelPartyMenu._jobPanelTable[jobIdx];
				_jobIconSub[i].cachedGameObject.SetActive(true);
				_jobIconSub[i].spriteName		= PanelPartyMenu._jobIconTable[jobIdx];
				_jobIconSub[i].MakePixelPerfect();
				
				_txtLevelSub[i].text			= info.lv.ToString();
			}
			else{
				_jobPanelSub[i].spriteName		= PanelPartyMenu._jobPanelDefault;
				_jobIconSub[i].cachedGameObject.SetActive(false);
				_txtLevelSub[i].text			= string.Empty;
			}
		}
		
		
		
		// Support names go into their own list, main supporters first and then sub supporters.
		for (int i = 0; i < supportMemberMainArray.Length; i++) {
			int cid = DataManager.user.player.GetCardIDByIndex(supportMemberMainArray[i]);
			if (cid > 0) {
				_spriteSupName.Add(string.Format("cha_2d_icon_{0:D5}", cid));
			}
			else {
				_spriteSupName.Add(string.Empty);
			}
		}
		
		for (int i = 0; i < supportMemberSubArray.Length; i++) {
			int cid = DataManager.user.player.GetCardIDByIndex(supportMemberSubArray[i]);
			if (cid > 0) {
				_spriteSupName.Add(string.Format("cha_2d_icon_{0:D5}", cid));
			}
			else {
				_spriteSupName.Add(string.Empty);
			}
		}
		
		// Loads are requested only for non-empty names; empty entries are cleared by setCharaIcon
		// on its first pass.
		for (int i = 0; i < _spriteName.Count; i++) {
			if (_spriteName[i] != null && _spriteName[i].Length > 0) {
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName[i]);
				
			}
		}
		
		for (int i = 0; i < _spriteSupName.Count; i++) {
			if (_spriteSupName[i] != null && _spriteSupName[i].Length > 0) {
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteSupName[i]);	
			}
		}
	
		// Every slot shows the blank placeholder until setCharaIcon swaps in its loaded texture.
		for (int i = 0; i < _charaIcon.Length; i++) {
			_charaIcon[i].mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}
		for (int i = 0; i < _supporterIcon.Length; i++) {
			_supporterIcon[i].mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}
	
		if (_partyIndex == _partyManager.MainPartyIdx) {
			_leaderLabel.text = "LEADER";
		}
		else {
			_leaderLabel.text = "1st";
		}
	}
	
	/// <summary>
	/// OK and Cancel both return to the Top window through the parent and differ only in their
	/// sound. _decide blocks repeats, and clearing _isInit stops Update.
	/// </summary>
	private void OK () {
		if (_decide) {
			return;
		}
		
		_decide = true;
		SoundManager.GetSePlayer ().PlaySE ("SE_FIX");
		
		_parentObj.SendMessage("setNextScene", PanelPartyMenu.WindowType.Top);
		_isInit = false;
		return;
	}
	
	private void Cancel () {
		if (_decide) {
			return;
		}
		
		_decide = true;
		SoundManager.GetSePlayer ().PlaySE ("SE_CANCEL");
		
		_parentObj.SendMessage("setNextScene", PanelPartyMenu.WindowType.Top);
		_isInit = false;
		return;
	}

	/// <summary>
	/// Polls each pending name: a loaded texture is assigned to the slot with the same index and
	/// its entry is nulled, and empty names are nulled at once. Entries keep their positions, so
	/// once all are null the list is cleared, Count 0 signals completion and later calls do
	/// nothing.
	/// </summary>
	private void setCharaIcon(List<string> spriteName, UITexture[] charaIcon)
	{
		if(spriteName != null && spriteName.Count > 0)
		{
			for(int i = 0; i < spriteName.Count; i++)
			{
				if(spriteName[i] != null && spriteName[i].Length > 0)
				{
					Texture2D texIcon = null;
					texIcon = AssetBundleManager.Get().GetObject(typeof(Texture2D), spriteName[i], null) as Texture2D;
					
					if(texIcon != null){	
						charaIcon[i].enabled		= false;
						charaIcon[i].mainTexture	= texIcon;
						charaIcon[i].enabled		= true;
						spriteName[i] = null;
					}
				}
				else {
					spriteName[i] = null;
				}
			}
						
			bool	nullFlag = true;
			for(int i = 0; i < spriteName.Count; i++) {
				if(spriteName[i] != null) {
					nullFlag = false;
					break;
				}
			}
			if(nullFlag == true)
				spriteName.Clear();
		}
	}
	
	/// <summary>
	/// Recomputes the label from the manager's current MainPartyIdx, using the same rule as
	/// SetData.
	/// </summary>
	public	void setLeaderLabel() {
		if (_partyIndex == _partyManager.MainPartyIdx) {
			_leaderLabel.text = "LEADER";
		}
		else {
			_leaderLabel.text = "1st";
		}
	}
	
	/// <summary>
	/// Uses the same format as SetData, but for a parent not named "TopWindow" it leaves the cost
	/// node as it is instead of hiding it.
	/// </summary>
	public	void	SetCostText()
	{
		if (_parentObj.name == "TopWindow") {
			_nullCostInfo.SetActive(true);
			
			string costInfoText = string.Empty;
			
			int playerCost = _partyManager.GetTotalPartyCost(_partyIndex);
			costInfoText += playerCost + "/";
			
			if(DataManager.user.player.onCostUpAffect){
				costInfoText += "[FF5050]" + DataManager.user.player.nowMaxCost() + "[-]";
			}else{
				costInfoText += DataManager.user.player.nowMaxCost();
			}
			
			_textCost.text = costInfoText;
		}
	}
	

	public bool IsReady () {
		return _isReady;
	}
}
