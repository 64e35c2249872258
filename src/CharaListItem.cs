/*
 * Shows one character icon with up to three progress check boxes in a character list. Initialize
 * must run first to supply the owning panel and the texture manager. SetCharaInfo then shows
 * either the owned character's icon, loaded through the manager and applied by the SetTexture
 * coroutine once ready, or the panel's unknown icon. Taps reach the panel only for owned
 * characters.
 */
using UnityEngine;
using System.Collections;

public class CharaListItem : MonoBehaviour
{
	public GameObject 		_nullItemRoot;
	public UITexture		_charaIcon;
	public UISprite[]		_checkBox;
		
	public UILabel			_debugCharaName;
	
	CardResourceManager	_texManager;

	Transform			_myTrans;
	UIButtonOffset		_buttonOffset;
	PanelCharacter		_listPanel;

	int					_charaID;
	string				_charaTexName;

	bool				_selectable;

	void Awake()
	{
		_buttonOffset = gameObject.GetComponent<UIButtonOffset>();
		_debugCharaName.gameObject.SetActive( false );
	}
	
	void OnDestroy()
	{
		// The coroutine is started by name, so it can be stopped by name here and in SetCharaInfo.
		StopCoroutine( "SetTexture" );
	}

	public void Initialize( PanelCharacter owner, CardResourceManager texManager )
	{		
		_texManager = texManager;
		
		_myTrans = this.transform;
		_listPanel = owner;
		
		_charaID = 0;
		_charaTexName = string.Empty;
	}
	
	public void SetCharaInfo( int charaID, int questNum, int clearedNum )
	{
		_charaID = charaID;
		
		if( charaID > 0 && DataManager.user.player.IsOwnedCard( charaID )	)
		{
			_selectable = true;
			_buttonOffset.enabled = true;
			// Zero-pads the ID to five digits, so ID 42 gives cha_2d_icon_00042; SetCharaIcon
			// compares this name against the current texture.
			_charaTexName = string.Format( "cha_2d_icon_{0:D5}", charaID );
			SetCharaIcon( true );
		}
		else
		{
			// Stops a pending load so that an earlier owned character's texture does not replace
			// the unknown icon.
			StopCoroutine( "SetTexture" );
			_selectable = false;
			_buttonOffset.enabled = false;
			_charaIcon.enabled = false;
			
			if( _listPanel != null )
			{
				//	メリちゃん表示
				_charaIcon.mainTexture = _listPanel.GetUnknownIcon();
			}
			_charaIcon.enabled = true;
		}
		
		
		// Assumes _checkBox has at least three entries. With questNum 2 and clearedNum 1, the
		// first box is filled, the second is empty and the third is hidden.
		for( int i = 0; i < 3; ++i )
		{
			if( i >= questNum )
			{
				_checkBox[i].enabled = false;
			}
			else
			{
				_checkBox[i].enabled = true;
				
				if( i < clearedNum )
				{
					_checkBox[i].spriteName = "main_gui_box_fill_01";
				}
				else
				{
					_checkBox[i].spriteName = "main_gui_box_empty_01";
				}
				_checkBox[i].MakePixelPerfect();
			}
		}
	}
	
	public void SetCharaIcon( bool show )
	{
		if( show )
		{
			if( _charaID > 0 && _selectable )
			{
				//	既にセットされている
				if( _charaIcon.mainTexture != null && _charaIcon.mainTexture.name == _charaTexName )
				{	
					_charaIcon.enabled = true;
				}
				else
				{
					_charaIcon.enabled = false;
					
					if( _listPanel != null )
					{
						//	テクスチャが来るまではダミー
						_charaIcon.mainTexture = _listPanel.GetDummyIcon();
					}
					_charaIcon.enabled = true;
					
					// A load starts only when the manager lacks the texture; SetTexture polls for
					// it either way.
					if( _texManager.IsExist( _charaTexName ) == false )
					{
						//	テクスチャがなければロード
						_texManager.LoadIconTexture( _charaTexName );
					}
					
					StartCoroutine( "SetTexture" );
				}
			}
			else
			{
				_charaIcon.enabled = false;
				
				if( _listPanel != null )
				{
					//	メリちゃん表示
					_charaIcon.mainTexture = _listPanel.GetUnknownIcon();
				}
				_charaIcon.enabled = true;
			}	
		}
		else
		{

			_charaIcon.enabled = false;
		}
	}
	public void EnableItem( bool enable )
	{
		if( _nullItemRoot.activeSelf != enable )
		{
			_nullItemRoot.SetActive( enable );
		}
	}

	public int GetCharaID()
	{
		return( _charaID );
	}
	

	
	public float GetCurrentPosY()
	{
		return _myTrans.position.y;
	}
	public float GetLocalPositionY()
	{
		return _myTrans.localPosition.y;
	}
	public void SetLocalPositionY( float posY )
	{
		Vector3 pos = _myTrans.localPosition;
		pos.y  = posY;
		_myTrans.localPosition = pos;
	}
	
	void Select()
	{	
		if( _selectable==false )
		{
			//	操作できないアイコンはタップできない
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		
		if( _listPanel != null )
		{
			_listPanel.SelectMenu( this.gameObject );
		}
	}
	
	private IEnumerator SetTexture()
	{
		Texture2D tex = null;
		// Polls once per frame and keeps going for as long as the manager returns null.
		while( tex == null )
		{
			tex = _texManager.GetTexture( _charaTexName );
			yield return null;
		}
		
		// The texture is applied only while the item root is active; otherwise it is dropped and
		// the dummy icon stays.
		if( _nullItemRoot.activeSelf )
		{
			_charaIcon.enabled = false;
			_charaIcon.mainTexture = tex;
			_charaIcon.enabled = true;
		}
		
		yield return null;
	}
};
