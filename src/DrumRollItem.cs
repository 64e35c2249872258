/*
 * Represents one picker row, holding its list index and label. It narrows the label horizontally
 * so long text fits the line width. Each frame it enables its collider and label only while its
 * world y is between -1.5 and 1.0. UIButtonMessage routes its clicks to OnClickSelect on the given
 * parent.
 */
using UnityEngine;

public class DrumRollItem : MonoBehaviour
{
	public UILabel			_label;

	private Transform		_myTrans;
	private Collider		_myCollider;
	private int				_index;

	//座標判定用　
	private float			_boarderTop;
	private float			_boarderBtm;

	//小さくしても、この大きさ
	private readonly float	_defFontSize = 42;

	void Start()
	{
		_myTrans = this.transform;
		_myCollider = this.gameObject.GetComponent<Collider>();
	}

	void Update()
	{
		float myPosY = _myTrans.position.y;

		//止まる位置のだけ当たり判定をいれる（三つははみ出て見えてるけど、判定は出ないようにする）
		if ( myPosY < 1.0f && myPosY > (-1.5f) )
		{
			if (!(this.gameObject.GetComponent<Collider>().enabled))
			{
				_myCollider.enabled = true;
				_label.enabled = true;
			}
		}
		else
		{
			if (this.gameObject.GetComponent<Collider>().enabled)
			{
				_myCollider.enabled = false;
				_label.enabled = false;
			}
		}
	}
	
	public void Initialize(int index, string name, GameObject parent, string funcName)
	{
		_index = index;
		_label.text = name;
		
		//縦幅がオーバーしてる表示の場合、横幅方向に縮小して、はみ出ないように調整する。
		Vector2 song_name_size = _label.font.CalculatePrintedSize( name, true, UIFont.SymbolStyle.None );	//文字列の大きさ取得：予めフォントサイズは1.0で出力される
		float	font_width = (float)( _defFontSize * song_name_size.x );					//描画文字数 * フォントサイズ が文字列の横幅
		int		lineWidth  = _label.lineWidth;

		Vector3 convert_scale = _label.cachedTransform.localScale;

		if( font_width > lineWidth ){
			//文字列が描画枠からはみ出すようなら、描画枠からはみ出ないように、フォントスケールを変更する。
			convert_scale.x = (float)( _defFontSize * ((float)lineWidth / (float)font_width) );
		}
		else{
			//根こそぎはみ出てないなら、指定フォントサイズのまま
			convert_scale.x = (float)_defFontSize;
		}

		_label.cachedTransform.localScale = convert_scale;


		//ユーザーアクションはコンポーネントを引っ張ってきて設定。
		this.name = string.Format("Item_{0:D4}", index);
		UIButtonMessage msg = GetComponent<UIButtonMessage>();
		msg.target = parent;
		// The message name is fixed here, whatever funcName is passed in.
		msg.functionName = "OnClickSelect";
	}
	
	public int GetIndex()
	{
		return _index;
	}
	
	public string GetText()
	{
		return _label.text;
	}
	
	public void SetText(string txt)
	{
		_label.text = txt;
	}
}
