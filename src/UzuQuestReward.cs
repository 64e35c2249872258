/*
 * Displays one stage reward slot. Initialize converts the reward's TreasureKind into the icon's
 * box type and tier, nudges the icon for item 34 and shows a count only for it, and switches
 * between the "reward" and "got" tags. SetSelected recolours the icon and both tags for selected
 * or unselected. It reads the _isGot flag stored by Initialize, so Initialize must run first.
 */
using UnityEngine;

public class UzuQuestReward : MonoBehaviour
{
	/////////////////////////////////////

	private const float SoulPieceRewardIconPosX = -18.0f;
	private const float NormalItemRewardIconPosX = 0.0f;

	[SerializeField]
	private GameObject _nullItemPos;
	[SerializeField]
	private RewardItemIcon _itemIcon;
	[SerializeField]
	private UILabel _itemNumLabel;

	[SerializeField]
	private GameObject _rewardTag;
	[SerializeField]
	private UISlicedSprite _rewardTagBase;
	[SerializeField]
	private UILabel _rewardTagLabel;

	[SerializeField]
	private GameObject _gotTag;
	[SerializeField]
	private UISlicedSprite _gotTagBase;
	[SerializeField]
	private UILabel _gotTagLabel;

	/// <summary>
	/// Set in Initialize; decides whether SetSelected keeps the icon at the darker Gray.
	/// </summary>
	private bool _isGot = false;

	/////////////////////////////////////

	private static readonly Color Gray = new Color( 76.0f / 255.0f, 76.0f / 255.0f, 76.0f / 255.0f );

	private static readonly Color RewardBaseColor = new Color( 147.0f / 255.0f, 255.0f / 255.0f, 236.0f / 255.0f );
	/// <summary>
	/// Each "Gray" variant is roughly half of its bright colour, for example 147/255/236 becoming
	/// 73/127/117, and is used when the slot is not selected.
	/// </summary>
	private static readonly Color RewardBaseGrayColor = new Color( 73.0f / 255.0f, 127.0f / 255.0f, 117.0f / 255.0f );

	private static readonly Color RewardLabelColor = new Color( 15.0f / 255.0f, 255.0f / 255.0f, 233.0f / 255.0f );
	private static readonly Color RewardLabelGrayColor = new Color( 7.0f / 255.0f, 105.0f / 255.0f, 96.0f / 255.0f );

	private static readonly Color GotBaseColor = new Color( 255.0f / 255.0f, 174.0f / 255.0f, 72.0f / 255.0f );
	private static readonly Color GotBaseGrayColor = new Color( 128.0f / 255.0f, 88.0f / 255.0f, 36.0f / 255.0f );

	private static readonly Color GotLabelColor = new Color( 168.0f / 255.0f, 96.0f / 255.0f, 28.0f / 255.0f );
	private static readonly Color GotLabelGrayColor = new Color( 71.0f / 255.0f, 41.0f / 255.0f, 11.0f / 255.0f );

	/////////////////////////////////////

	public void Initialize( UzuStageReward stageReward, bool isGot )
	{
		_isGot = isGot;

		// ソウルピースの報酬かを検知
		// solt_piece_s[34] だけはアイコンの位置調整する
		bool isSoulPieceReward = false;
		if (   stageReward.type == TreasureKind.item
		    && stageReward.id == 34 )
		{
			isSoulPieceReward = true;
		}

		// アイテムアイコンのタイプに変換する
		// AUのUIがバラバラなので、ここからややこしくなる
		RewardBoxData data = new RewardBoxData();
		// Kinds without a case below keep the generic box type.
		TreasureBoxType boxType = TreasureBoxType.box;
		switch( stageReward.type )
		{
		case TreasureKind.card:
		case TreasureKind.chara_rf:
		case TreasureKind.weapon_rf:
		case TreasureKind.weapon_ev:
		case TreasureKind.chara_lb:
			boxType = TreasureBoxType.card;
			break;
		case TreasureKind.item:
		case TreasureKind.gold:
			boxType = TreasureBoxType.item;
			break;
		case TreasureKind.stone:
			boxType = TreasureBoxType.stone;
			break;
		case TreasureKind.event_point:
			boxType = TreasureBoxType.event_point;
			break;
		}

		data.type = boxType;
		data.id = stageReward.id;
		// Gold is the default tier. Only card-like kinds replace it, from their rarity below.
		data.box = TreasureType.Gold;
		
		if( data.type == TreasureBoxType.card )
		{
			// If the parameter lookup returns null, rarity stays 0 and the box becomes Normal. An
			// index other than 0, 1 or 2 leaves Gold.
			int rarity = 0; 
			switch( stageReward.type )
			{
			case TreasureKind.card:
				{
					charaParameter param = DataManager.chara.get(stageReward.id);
					if( param != null )
					{
						rarity = CardInfo.GetRarityIndex( param.rarity );
					}
					break;
				}
			case TreasureKind.chara_rf:
				{
					charaReinParam param = DataManager.chara.getReinforce(stageReward.id);
					if( param != null )
					{
						rarity = CardInfo.GetRarityIndex( param.rarity );
					}
					break;
				}
			case TreasureKind.weapon_rf:
				{
					weaponReinforce param = DataManager.weapon.getReinforce(stageReward.id);
					if( param != null )
					{
						rarity = CardInfo.GetRarityIndex( param.rarity );
					}
					break;
				}
			case TreasureKind.weapon_ev:
				{
					weaponEvolve param = DataManager.weapon.getEvolve(stageReward.id);
					if( param != null )
					{
						rarity = CardInfo.GetRarityIndex( param.rarity );
					}
					break;
				}
			case TreasureKind.chara_lb:
				{
					charaLimitBreakParam param = DataManager.chara.getLimitBreak(stageReward.id);
					if( param != null )
					{
						rarity = CardInfo.GetRarityIndex( param.rarity );
					}
					break;
				}
			}
	

			switch (rarity)
			{
			case 0:
				data.box = TreasureType.Normal;
				break;
			case 1:
				data.box = TreasureType.Silver;
				break;
			case 2:
				data.box = TreasureType.Gold;
				break;
			}
		}

		// ソウルピースはアイコンの位置を微調整する
		if( isSoulPieceReward )
		{
			// solt_piece_s[34] を使用するときは、
			// アイコンの位置が1pixel程度左にズレているので、補填する
			Vector3 pos = _nullItemPos.transform.localPosition;
			pos.x = SoulPieceRewardIconPosX;
			_nullItemPos.transform.localPosition = pos;

			// アイコンの設定
			_itemIcon.SetIcon( SeqMap._uzuTownID, data, QuestType.Other, true );
			_itemNumLabel.cachedGameObject.SetActive( true );
			// Only item 34 shows a count, such as ×5, next to its icon.
			_itemNumLabel.text = "×" + stageReward.val;
		}
		else
		{
			// アイコンの位置を標準に戻す
			Vector3 pos = _nullItemPos.transform.localPosition;
			pos.x = NormalItemRewardIconPosX;
			_nullItemPos.transform.localPosition = pos;

			// アイコンの設定
			_itemIcon.SetIcon( SeqMap._uzuTownID, data, QuestType.Other, true );
			_itemNumLabel.cachedGameObject.SetActive( false );
		}

		// 文字入れ
		if( isGot )
		{
			_itemIcon.SetIconColor( Gray );
			_itemNumLabel.color = Gray;

			_rewardTag.SetActive( false );
			_gotTag.SetActive( true );
		}
		else
		{
			_itemIcon.SetIconColor( Color.white );
			_itemNumLabel.color = Color.white;

			_rewardTag.SetActive( true );
			_gotTag.SetActive( false );			
		}
	}

	public void SetSelected( bool selected )
	{
		// A got reward stays Gray in both states. A reward not yet got is white when selected and
		// Color.gray when not.
		if( selected )
		{
			if( _isGot )
			{
				_itemIcon.SetIconColor( Gray );
				_itemNumLabel.color = Gray;
			}
			else
			{
				_itemIcon.SetIconColor( Color.white );
				_itemNumLabel.color = Color.white;
			}

			_rewardTagBase.color = RewardBaseColor;
			_rewardTagLabel.color = RewardLabelColor;

			_gotTagBase.color = GotBaseColor;
			_gotTagLabel.color = GotLabelColor;
		}
		else
		{
			if( _isGot )
			{
				_itemIcon.SetIconColor( Gray );
				_itemNumLabel.color = Gray;
			}
			else
			{
				_itemIcon.SetIconColor( Color.gray );
				_itemNumLabel.color = Color.gray;
			}

			_rewardTagBase.color = RewardBaseGrayColor;
			_rewardTagLabel.color = RewardLabelGrayColor;
			
			_gotTagBase.color = GotBaseGrayColor;
			_gotTagLabel.color = GotLabelGrayColor;
		}

	}


}
