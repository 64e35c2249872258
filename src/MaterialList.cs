/*
 * Fills one reward row's label with the item's display name and scales the label by the name's
 * length. Initialize is called per row and also links the row to the UIDraggablePanel it scrolls
 * in.
 */
using UnityEngine;

public class MaterialList : MonoBehaviour {

	public UILabel _txtItem;
	public UIDragPanelContents _dragPanelContents;

	GameObject _parent;

	readonly float _sizeSmall  = 28.0f;
	readonly float _sizeMiddle = 32.0f;

	void Awake()
	{
		_txtItem.text = string.Empty;
	}
	void Update()
	{

	}

	/// <summary>
	/// パネルごとのイベントを設定
	/// </summary>
	/// <param name="panel">パネル情報</param>
	public void Initialize( GameObject parent, TreasureKind type, int itemID, int itemNum, UIDraggablePanel dragPanel )
	{
		_parent = parent;
		_dragPanelContents.draggablePanel = dragPanel;

		string iconName = string.Empty;
		string itemName = string.Empty;

		// もし仲間ならば後ろに職業をつけるようにするために、getNameをローカルで行うようにしました

		ItemTreasureBox.GetIconName( type, itemID, itemNum, out iconName, out itemName );

		// Reinforcement rewards get the job type name from the character's reinforce data appended
		// in parentheses; without that data the name stays unchanged.
		if (type == TreasureKind.chara_rf)
		{
			charaReinParam rein = DataManager.chara.getReinforce(itemID);
			if (rein != null)
			{
				itemName += "("+ItemTreasureBox._jobTypeName[(int)rein.jobtype]+")";
			}
		}

		// A name of 12 or more characters narrows the label to x scale 28 with y at 32; shorter
		// names set 32 on both axes, overwriting whatever scale the label had before.
		if( itemName.Length >= 12 )
		{
			// 長い名前の場合にはフォントのスケールを下げる
			Vector3 scale = _txtItem.cachedTransform.localScale;
			scale.x = _sizeSmall;
			scale.y = _sizeMiddle;
			scale.z = 1.0f;
			_txtItem.cachedTransform.localScale = scale;

			_txtItem.text = itemName;
		}
		else
		{
			Vector3 scale2 = _txtItem.cachedTransform.localScale;
			scale2.x = _sizeMiddle;
			scale2.y = _sizeMiddle;
			scale2.z = 1.0f;
			_txtItem.cachedTransform.localScale = scale2;
		}

		_txtItem.text = itemName;

		if (_txtItem.text.Length == 0)
		{
			_txtItem.cachedGameObject.SetActive( false );
		}
	}
}
