/*
 * Places a route-step icon at a ratio along a map path. Its state sets both the look and the
 * input: only Active is white and has its collider on. Tapping an Active icon sends SelectTarget,
 * carrying the icon itself, to the parent object.
 */
using UnityEngine;

//! エリアマップのルート上に並ぶステップのアイコン。タップで親(PanelAreaMap)の SelectTarget を呼ぶ
public class TargetIcon : MonoBehaviour
{
	//! アイコンの状態
	public enum TargetState
	{
		Disabled,	//!< 無効
		Waiting,	//!< まだ進めない
		Active,		//!< 次に進むステップ
		Done,		//!< 済み
	}

	public UISprite _sprite;

	GameObject _parentObj;
	daRouteInfo _route;
	MapPath _path;
	float _ratio;
	int _index;
	TargetState _state = TargetState.Disabled;

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	//! ルート route のパス path の ratio の位置に index 番目のステップとして置く
	public void Initialize(GameObject parent, daRouteInfo route, MapPath path, float ratio, int index, TargetState state)
	{
		_parentObj = parent;
		_route = route;
		_path = path;
		_ratio = ratio;
		_index = index;
		// The local position comes from the path at the ratio, so the icon sits on the drawn
		// route.
		transform.localPosition = path.GetPositionOnPath(ratio);
		SetState(state);
	}

	public void SetState(TargetState state)
	{
		_state = state;
		if (_sprite != null) {
			// Every state other than Active, including Done, is drawn gray.
			_sprite.color = (state == TargetState.Active) ? Color.white : Color.gray;
		}
		// Only an Active icon can receive taps through its collider.
		EnableCollider(state == TargetState.Active);
	}

	public TargetState GetState()
	{
		return _state;
	}

	public daRouteInfo GetRouteInfo()
	{
		return _route;
	}

	public MapPath GetPath()
	{
		return _path;
	}

	public float GetRatio()
	{
		return _ratio;
	}

	//! このステップの種類(ルートの無いアイコンは None)
	public RouteStepType GetTargetType()
	{
		// The step type is read from the route by this icon's index. An icon without a route
		// reports None.
		return (_route != null) ? _route.getStepType(_index) : RouteStepType.None;
	}

	public void EnableCollider(bool enable)
	{
		Collider col = GetComponent<Collider>();
		if (col != null) {
			col.enabled = enable;
		}
	}

	void OnClick()
	{
		// The state is checked again here, so a click arriving by another route still does nothing
		// unless the icon is Active.
		if (_state == TargetState.Active && _parentObj != null) {
			_parentObj.SendMessage("SelectTarget", this);
		}
	}

	public void DestroyItem()
	{
		// References are dropped before destruction so that nothing reaches the parent or route
		// afterwards.
		_parentObj = null;
		_route = null;
		_path = null;
		NGUITools.Destroy(gameObject);
	}
}
