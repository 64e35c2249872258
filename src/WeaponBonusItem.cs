using UnityEngine;

public class WeaponBonusItem : MonoBehaviour {

	public UILabel		_labelTitle;		//アイテムタイトル
	public UISprite		_sprite;

	private readonly float		_maxNameWidth = 80.0f;			//名前の最大横幅

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
	
	}

	/// <summary>
	/// ボーナスパラメータを参照アイテムの初期化
	/// </summary>
	/// <param name="bp_id">Bp_id.</param>
	public void Initialize(int bp_id)
	{
		MaterialBonusParam mbParam = DataManager.weaponRecipe.GetBonusParam(bp_id);
		
		
		//生成アイテム名、レア度(0 : 星2, 1 : 星3, 2 : 星4), 攻, 防, 魔, 速
		if(mbParam!=null)
		{
			// grade[0] indexes the parameter name table, so it must stay within that table's
			// range.
			_labelTitle.text = WeaponInfo._paraNameList [mbParam.grade[0]];
		}
		
		//文字の最大横幅が固定なので、制御する
		Vector3 labelScale = _labelTitle.cachedTransform.localScale;
		Vector2 size = _labelTitle.font.CalculatePrintedSize(_labelTitle.text,true,UIFont.SymbolStyle.None);
		// The printed width is scaled by the y scale because x is about to be rewritten. Example:
		// a 100-unit text at y scale 1 gives x = 80/100 = 0.8.
		float width = labelScale.y * size.x;

		//現在の表示横幅が最大横幅を超えなかったら初期表示
		if(width > _maxNameWidth)
		{
			labelScale.x = labelScale.y * (_maxNameWidth / width);
		}
		else
		{
			labelScale.x = labelScale.y;
		}
		_labelTitle.cachedTransform.localScale = labelScale;

		// A missing bonus parameter still gets its label re-squeezed, but the plate colour stays
		// as it was.
		if(mbParam == null)
			return;

		switch(mbParam.color)
		{
		// Colours other than 0 to 2 leave the sprite unchanged.
		case 0:_sprite.spriteName = "create_name_plate_red";break;
		case 1:_sprite.spriteName = "create_name_plate_green";break;
		case 2:_sprite.spriteName = "create_name_plate_blue";break;
		}
	}
}
