/*
 * Fills a friend plate with name, comment, rank and last-play time from a FriendInfo. On the first
 * Initialize it creates a FriendInfoIcon prefab under _nullFriendInfoIcon, then reuses that icon
 * and forwards the same info to it on every call.
 */
using UnityEngine;

public class FriendInfoPlate : MonoBehaviour
{
	public UILabel _friendName;			// フレンド名ラベル.
	public UILabel _friendRank;			// フレンドランクラベル.
	public UILabel _friendMessage;		// フレンドメッセージラベル.
	public UILabel _lastPlayTime;		// 最終プレイ日時.
	public GameObject _nullOptionalInfo; // 付加情報のオン/オフ切り替え用.
	public GameObject _nullFriendInfoIcon;// FriendInfoIconの親.
	private FriendInfoIcon _friendInfoIcon; // 作成したFriendInfoIconへの参照.
	
	/**
	 * @brief	付加情報のオン/オフを切り替える.
	 * @param	enable	オンフラグ(オンでオフにしない場合は変更しません).
	 */ 
	public void SetOptionalInfoEnable( bool enable )
	{
		// The Unity object test skips the toggle when no optional-info node is assigned.
		if(_nullOptionalInfo)
		{
			_nullOptionalInfo.SetActive(enable);
		}
	}
	
	// Awake.
	void Awake()
	{
	}
	
	// Update.
	void Update ()
	{	
	}

	/**
	 * @brief	情報を設定する.
	 * @param	info	フレンド情報(IDが-1の場合はサポーター無し表記になります).
	 */ 
	public void Initialize(FriendInfo info)
	{
		if(info == null)
		{
			return;
		}
		
		// フレンドネーム.
		_friendName.text = info.name;
		
		// フレンドメッセージ.
		if(info.comment == null)
		{
			// A null comment falls back to the default player comment; an empty string is shown as
			// it is.
			_friendMessage.text = PlayerInfo.INIT_COMMENT;
		}
		else
		{
			_friendMessage.text = info.comment;
		}
		
		// フレンドランク.
		_friendRank.text = info.lv.ToString();
		
		// 最終プレイ日時.
		_lastPlayTime.text = DataManager.getDiffTime(info.lasttime, false);

		//FriendInfoIconを動的に作る.
		if(_friendInfoIcon == null)
		{
			// The icon is created only once, so later Initialize calls refresh the existing
			// instance instead of adding more children.
			GameObject obj = NGUITools.AddChild(_nullFriendInfoIcon, Resources.Load("2D/Prefab/Friend/FriendInfoIcon") as GameObject);
			_friendInfoIcon = obj.GetComponent<FriendInfoIcon>();
		}
		if(_friendInfoIcon != null)
		{
			_friendInfoIcon.Initialize(info);
		}
	}
}
