/*
 * Places a hero or ship marker at a local position and turns it to face its direction of travel.
 * SetCharacter stores the type, activates only the matching child object, turns the marker, moves
 * it and can start its animation. AnimateCharacter uses that stored type to choose which animation
 * to start.
 */
using UnityEngine;

public class CharaIcon : MonoBehaviour {

	public enum CharaType
	{
		Hero,
		Ship,
		Max,
	}
	
	private enum PositionType
	{
		Landmark,
		Path,
		Max,
	}
	
	public GameObject _charaIcon;
	public GameObject _shipIcon;
	
	private Transform 	_myTrans;
	
	private CharaType 	_curType;
	
	private UISpriteAnimation _charaAnim;
	private Animation _shipAnim;
	
	// Use this for initialization
	void Awake () {
		_myTrans = transform;

		_charaAnim = _charaIcon.GetComponent<UISpriteAnimation>();
		_shipAnim = _shipIcon.GetComponent<Animation>();
	}
	
	// Use this for initialization
	void Start () {
		StopCharacter();
	}
	public void SetCharacter(CharaType type,Vector3 pos)
	{
		SetCharacter(type,pos,false);
	}
	
	public void SetCharacter(CharaType type,Vector3 pos,bool animate)
	{
		_curType = type;
		if(type==CharaType.Hero)
		{
			_charaIcon.SetActive(true);
			_shipIcon.SetActive(false);
		}
		else
		{
			_charaIcon.SetActive(false);
			_shipIcon.SetActive(true);
		}
		
		// This compares against the old position, so it must run before the assignment below. An
		// equal x counts as leftward (-1).
		if(pos.x > _myTrans.localPosition.x)
		{
			//右に移動
			//左右反転
			SetCharaDirection(1);
		}
		else
		{
			//左に移動
			//左右反転
			SetCharaDirection(-1);
		}
		
		_myTrans.localPosition = pos;
		
		if(animate)
			AnimateCharacter();
	}
	//右か左へ向かせる
	public void SetCharaDirection(int direction)
	{
		float yRot = 0;
		if(direction > 0) yRot = 180;
		
		// Resetting first keeps rotations from accumulating. Positive directions face 180 degrees
		// about Y.
		_myTrans.localRotation = Quaternion.identity;
		_myTrans.Rotate(Vector3.up,yRot);
	}
	public void AnimateCharacter()
	{
		switch(_curType)
		{
			case CharaType.Hero:
			{
				// The hero animation runs while its component is enabled.
				if(!_charaAnim.enabled)
				_charaAnim.enabled = true;				
				break;
			}
			case CharaType.Ship:
			{
				if(!_shipAnim.isPlaying)
				_shipAnim.Play();
				break;
			}
		}
		
	}
	public void StopCharacter()
	{
		
	}
	
	public Vector3 GetLocalPosition()
	{
		return _myTrans.localPosition;
	}
}
