/*
 * Fills one row of a character quest jump list. Initialize stores the parent panel and the card
 * texture manager, and SetQuestJumpInfo fills the character icon, reward icon, name and tint. The
 * character icon starts as the parent's placeholder and asks for a load if the texture is not
 * cached. A coroutine then polls each frame until the texture can be fetched. Select hands the
 * stored quest back to the parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestJumpItem : MonoBehaviour
{
	// 画像・テキスト参照
	public GameObject _nullItemRoot;
	public UITexture _charaIcon;
	public UILabel _charaNameLabel;
	public RewardItemIcon _rewardIcon;

	private CardResourceManager _texManager;
	private PanelCharaQuestJump _parent;

	private Transform _transform;
	private int _charaId;
	private QuestDigest _questDigest;
	private string _charaTextureName;


	private void OnDestroy()
	{
		StopCoroutine( "SetTexture" );
	}


	// Init 呼び出し
	public void Initialize( PanelCharaQuestJump parent, CardResourceManager texManager )
	{
		// マップ情報取得
		_texManager = texManager;
		_parent = parent;

		// Transform 取得
		_transform = this.transform;
	}


	// 表示情報更新
	public void SetQuestJumpInfo( int charaId, bool enable, QuestDigest quest )
	{
		// クエストIDは呼び出した時に検索しているのでここでは受け取るだけ
		_charaId = charaId;
		_questDigest = quest;


		// 所持アイテム判定
		if( charaId > 0 && DataManager.user.player.IsOwnedCard( charaId ) == true )
		{
			// キャラアイコンテクスチャ切り替え
			SetCharaIcon( charaId );
		}
		
		// 報酬アイコンテクスチャ切り替え
		SetRewardIcon( quest );


		charaParameter charaParam = DataManager.chara.get( charaId );
		_charaNameLabel.text = charaParam.name;

		AdjustLabelFontSizeWide( _charaNameLabel );


		// Disabled rows tint both the character and reward icons gray.
		Color col = Color.white;
		if( enable == false )
		{
			col = Color.gray;
		}
		_charaIcon.color = col;
		_rewardIcon.SetIconColor( col );
	}


	// キャラアイコン設定
	private void SetCharaIcon( int charaId )
	{
		// D5 zero-pads the id, so id 42 becomes "cha_2d_icon_00042".
		_charaTextureName = "cha_2d_icon_" + string.Format( "{0:D5}", charaId );
		
		// 同じキャラで更新してきたら処理しない
		if( _charaIcon.mainTexture != null && _charaIcon.mainTexture.name == _charaTextureName )
		{
			// 処理し損ねないよう最後に true にしとく
			_charaIcon.enabled = true;
			return;
		}
		
		// とりあえずダミーを置く
		_charaIcon.enabled = false;
		_charaIcon.mainTexture = _parent.GetDummyCharaIcon();
		_charaIcon.enabled = true;
		
		if( _texManager.IsExist( _charaTextureName ) == false )
		{
			_texManager.LoadIconTexture( _charaTextureName );
		}
		
		// Started by name so that OnDestroy can stop it with StopCoroutine("SetTexture"), which
		// only matches coroutines started by string.
		StartCoroutine( "SetTexture" );
	}


	private IEnumerator SetTexture()
	{
		Texture2D tex = null;
		// Checks once per frame until GetTexture returns a texture.
		while( tex == null )
		{
			tex = _texManager.GetTexture( _charaTextureName );
			
			yield return null;
		}
		
		// The texture is applied only while the row's root is active; otherwise the placeholder
		// stays.
		if( _nullItemRoot.activeSelf == true )
		{
			_charaIcon.enabled = false;
			_charaIcon.mainTexture = tex;
			_charaIcon.enabled = true;
		}

		
		yield return null;
	}


	// 報酬アイコン設定
	private void SetRewardIcon( QuestDigest quest )
	{
		_rewardIcon.SetIcon( quest, true );
	}


	// 表示切り替え
	public void EnableItem( bool enable )
	{
		// objectのアクティブ状態取得
		if( _nullItemRoot.activeSelf != enable )
		{
			_nullItemRoot.SetActive( enable );
		}
	}


	private void Select()
	{
		// Passes the quest given by the last SetQuestJumpInfo call.
		_parent.SelectPanel( _questDigest );
	}


	// 指定したY座標に移動
	public float GetCurrentPosY()
	{
		return _transform.position.y;
	}

	public float GetLocalPositionY()
	{
		return _transform.localPosition.y;
	}

	public void SetLocalPositionY( float posY )
	{
		Vector3 currentVec = _transform.localPosition;
		currentVec.y = posY;
		_transform.localPosition = currentVec;
	}

	
	// 横幅に合わせて Scale（IstAdjustLabel.cs から流用）
	private void AdjustLabelFontSizeWide( UILabel label )
	{
		// 設定しているどうか保障できないので、わざわざ Vector2 にしない。
		int labelWidth = label.lineWidth;
		// Width is measured at unit scale. For example, a line width of 200, a y scale of 1 and a
		// printed width of 250 give 250 > 200, so x scale becomes 0.8.
		Vector2 fontSize = label.font.CalculatePrintedSize( label.text, true, UIFont.SymbolStyle.None );
		
		Vector3 scale = label.cachedTransform.localScale;
		float adjustedSize = scale.y * fontSize.x;
		if( adjustedSize > labelWidth )
		{
			scale.x = scale.y * ( labelWidth / adjustedSize );
		}
		else
		{
			// Text that fits gets a uniform scale taken from y.
			scale.x = scale.y;
		}

		label.cachedTransform.localScale = scale;
	}
}
