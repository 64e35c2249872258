/*
 * Shows one quest icon with an optional chapter label. Initialize puts in the real icon texture
 * when the texture manager already has it; otherwise it shows a placeholder and sets a flag. While
 * that flag is set, Update checks each frame until the texture exists, then swaps it in and
 * reveals the chapter label. Update does nothing until Initialize has set the flag. DestroyItem
 * clears the texture and removes the object.
 */
using UnityEngine;

public class QuestDigestItem : MonoBehaviour
{
	public UITexture _iconTex;
	public UILabel _chapterLabel;
	public UILabel _collaboStoryTag_1;
	public UILabel _collaboStoryTag_2;

	private MapTextureManager _texManager;
	private string _iconName;
	/// <summary>
	/// True only while a placeholder is showing; Update keeps polling while it is set and clears it
	/// after applying the real texture.
	/// </summary>
	private bool _setIconTex;


	// Update is called once per frame
	void Update ()
	{
		if( _setIconTex == true )
		{
			if( _texManager.IsIconTextureExists( _iconName ) == true )
			{
				_iconTex.cachedGameObject.SetActive( true );
				
				// The same disable, assign, enable order is used wherever these files swap a
				// texture.
				_iconTex.enabled = false;
				
				_iconTex.mainTexture = _texManager.GetIconTexture( _iconName );
				
				_iconTex.enabled = true;

				// The label stays hidden while the placeholder shows, and is revealed here only if
				// Initialize gave it text; the no-chapter case leaves it empty.
				if( _chapterLabel.text.Length > 0 )
				{
					_chapterLabel.cachedGameObject.SetActive( true );
				}

				_setIconTex = false;
			}
		}
	}


	public void Initialize( MapTextureManager texManager, string iconName, bool isActive )
	{
		// Passing -1 for both numbers fails the greater-than-zero check, so no chapter label is
		// shown.
		Initialize( texManager, iconName, isActive, -1, -1, false );
	}

	public void Initialize( MapTextureManager texManager, string iconName, bool isActive, int episodeNo, int storyNo, bool isCollabo = false )
	{
		// マップ情報取得
		_texManager = texManager;

		// クエスト情報取得
		_iconName = iconName;

		// アイコンテクスチャ初期化
		_iconTex.enabled = false;

		_collaboStoryTag_1.cachedGameObject.SetActive( false );
		_collaboStoryTag_2.cachedGameObject.SetActive( false );

		// クエストアイコンのテクスチャ設定
		if( _texManager.IsIconTextureExists( _iconName ) == true )
		{
			_iconTex.mainTexture = _texManager.GetIconTexture( _iconName );

			_iconTex.enabled = true;

			_setIconTex = false;
		}
		else
		{
			_iconTex.mainTexture = _texManager.GetDummyIconTex();

			_iconTex.enabled = true;

			_setIconTex = true;
		}

		if ( isActive == true )
		{
			_iconTex.color = Color.white;
		}
		else
		{
			// グレー表示
			_iconTex.color = Color.gray;
		}

		// 章話数表示するならテキストセット
		if( ( episodeNo > 0 ) && ( storyNo > 0 ) )
		{
			// Collaboration stories show two tags and the story number alone; others show episode
			// and story, e.g. 3 and 7 give "3-7".
			if( isCollabo == true )
			{
				_collaboStoryTag_1.cachedGameObject.SetActive( true );
				_collaboStoryTag_2.cachedGameObject.SetActive( true );

				_chapterLabel.text = storyNo.ToString();

				// Hidden while the placeholder is up; Update shows it once the real icon arrives.
				_chapterLabel.cachedGameObject.SetActive( !_setIconTex );
			}
			else
			{
				_chapterLabel.text = episodeNo.ToString() + "-" + storyNo;
				_chapterLabel.cachedGameObject.SetActive( !_setIconTex );
			}
		}
		else
		{
			_chapterLabel.text = string.Empty;
			_chapterLabel.cachedGameObject.SetActive( false );
		}
	}

	public void DestroyItem()
	{
		_iconTex.enabled = false;
		_iconTex.mainTexture = null;
		
		// Unity destroys objects at the end of the frame, so the item is deactivated first to hide
		// it at once.
		gameObject.SetActive( false );
		NGUITools.Destroy( this.gameObject );
	}
}
