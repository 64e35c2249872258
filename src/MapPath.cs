/*
 * Draws one map route between two nodes as a base sprite plus a filled gauge covering the unopened
 * part. Initialize must run first: it stores the route, endpoints and length, and stretches the
 * children to that length. SetOpenPathRatio converts an open ratio into a gauge fill and either
 * applies it at once or lets Update shrink the gauge at a fixed pixel speed. GetPositionOnPath and
 * GetCurrentEdgePos map ratios to points between the endpoints.
 */
using UnityEngine;

public class MapPath : MonoBehaviour
{
	private daRouteInfo _routeInfo;
	private Vector3 _fromPos;
	private Vector3 _toPos;
	private float _dist;		//道の長さ
	private float _openRatio;	//0～1
	private float _curRatio;	//0～1
	private bool _isAnimating;

	private readonly Color _openColor = new Color(0.9f, 0.8f, 0f, 1f);
	private readonly float _margin = 50f;	//コネクト到達時の余白
	private readonly float _animSpeed = 175f;	//アニメーション速さ（ピクセル/秒

	public UIFilledSprite _pathGage;
	public UISprite _pathBase;

	private GameObject _myGameObject;
	public GameObject cachedGameObject
	{
		get { return _myGameObject; }
	}

	private Transform _myTranform;
	public Transform cachedTransform
	{
		get { return _myTranform; }
	}

	void Awake()
	{
		_myGameObject = gameObject;
		_myTranform = transform;

		_openRatio = 0f;
		// A value of -1 marks "not initialized"; Initialize sets it to 1.
		_curRatio = -1f;
		_isAnimating = false;
	}
	

	public bool isMatch(int from, int to)
	{
		// The match is directional, so a route queried with from and to swapped does not match.
		return ( from == _routeInfo.from && to == _routeInfo.to );
	}

	void Update()
	{
		if (_isAnimating)
		{
			float amount = _pathGage.fillAmount;
			amount *= _dist;
			amount -= _animSpeed * Time.deltaTime;
			// Converts the fill fraction to pixels, subtracts the frame's travel, then converts
			// back. For example, with dist 350, fill 1 and dt 0.1, the result is (350 − 17.5) /
			// 350 = 0.95.
			amount /= _dist;
			if (amount <= _curRatio)
			{
				_pathGage.fillAmount = _curRatio;
				_isAnimating = false;

				// A target fill of 0 means fully open. The open colour is applied here because
				// SetOpenPathRatio skipped that branch while animating.
				if (_curRatio <= 0f)
				{
					_pathBase.color	= _openColor;
				}
			}
			else
			{
				_pathGage.fillAmount = amount;
			}
		}
	}

	public void Initialize( daRouteInfo route, Vector3 fromPos, Vector3 toPos, float dist)
	{
		//子オブジェクトの横幅を変更
		foreach( Transform t in cachedTransform )
		{
			Vector3 localScale = t.localScale;
			localScale.x = dist;
			t.localScale = localScale;
		}

		_routeInfo = route;
		_fromPos = fromPos;
		_toPos = toPos;
		_dist = dist;
		_pathGage.fillAmount = 1f;
		_curRatio = 1f;
		_isAnimating = false;
	}
	

	public void SetOpenPathRatio(float ratio)
	{
		SetOpenPathRatio(ratio, true);
	}

	public void SetOpenPathRatio(float ratio, bool animate)
	{
		_openRatio = ratio;
		
		float amount = ratio;

		if( ( ratio > 0f ) && ( ratio < 1f ) )
		{
			// Maps ratios strictly between 0 and 1 into the span between the two end margins. For
			// example, with dist 300 and ratio 0.1, (200 × 0.1 + 50) / 300 ≈ 0.233, so the fill
			// becomes about 0.767. Ratios of exactly 0 or 1 pass through unchanged.
			amount = ( _dist - _margin * 2 ) * ratio;
			amount = ( amount + _margin ) / _dist;
		}
		
		// 解放ゲージの量
		amount = 1f - amount;

		if (animate)
		{
			float diff = ( _pathGage.fillAmount - amount );

			// Only a shrinking gauge is animated; an equal or larger fill is applied immediately.
			if( diff <= 0f )
			{
				_pathGage.fillAmount = amount;
			}
			else
			{
				_isAnimating = true;	//アニメーションさせる
			}
		}
		else
		{
			_pathGage.fillAmount = amount;
		}
		
		_curRatio = amount;


		// A full ratio that is still animating skips this branch; Update sets the open colour when
		// the animation ends.
		if( ratio >= 1f && !_isAnimating )
		{
			// 解放済
			_pathBase.cachedGameObject.SetActive( true );
			_pathBase.color = _openColor;
			_pathGage.cachedGameObject.SetActive( false );
		}
		else
		{
			if( ratio > 0f )
			{
				// 遷移可
				_pathBase.cachedGameObject.SetActive( true );
				_pathBase.color = Color.white;
			}
			else
			{
				// 遷移不可
				_pathBase.cachedGameObject.SetActive( false );
			}
		}
	}

	public float GetOpenPathRatio()
	{
		return _openRatio;
	}
	
	public Vector3 GetPositionOnPath(float ratio)
	{
		if( ratio <= 0f )
		{
			return _fromPos;
		}
		if (ratio >= 1f)
		{
			return _toPos;
		}
		// Uses the same margin mapping as SetOpenPathRatio, so a point at a given ratio lines up
		// with the gauge edge.
		float temp = ( _dist - _margin * 2 ) * ratio;
		temp = ( temp + _margin ) / _dist;

		Vector3 pos = ( _toPos - _fromPos ) * temp;
		pos += _fromPos;
		pos.z = 0;

		return pos;
	}

	/// <summary>最長開通部分の位置を返す</summary>
	public Vector3 GetCurrentEdgePos()
	{
		// Reads the live fill with no margin mapping, so the result follows the visible edge,
		// including mid-animation.
		float ratio = 1f - _pathGage.fillAmount;
		if (ratio <= 0f)
		{
			return _fromPos;
		}
		if (ratio >= 1f)
		{
			return _toPos;
		}
		
		Vector3 pos = ( _toPos - _fromPos ) * ratio;
		pos += _fromPos;
		pos.z = 0;
		
		return pos;
	}

	public void SetOpenEffect()
	{
		SoundManager.GetSePlayer().PlaySE("SE_ROUTE_OPEN");

		GameObject effectObj = NGUITools.AddChild( this.cachedGameObject, Resources.Load("2D/Prefab/Map/MapPath_effect") as GameObject );

		//横幅調節
		Transform tr = effectObj.transform.Find("Null_Base/Base");
		Vector3 temp = tr.localScale;
		temp.x = _dist;
		tr.localScale = temp;

		// The effect is stretched to the route length and destroyed once its animation clip has
		// played.
		Destroy( effectObj, effectObj.GetComponent<Animation>().clip.length );
	}

	public bool IsAnimating()
	{
		return _isAnimating;
	}

	public daRouteInfo GetRouteInfo()
	{
		return _routeInfo;
	}

	public int GetFromID()
	{
		return _routeInfo.from;
	}

	public int GetToID()
	{
		return _routeInfo.to;
	}

	public Vector3 GetFromPos()
	{
		return _fromPos;
	}

	public Vector3 GetToPos()
	{
		return _toPos;
	}

	public float GetDistance()
	{
		return _dist;
	}
}
