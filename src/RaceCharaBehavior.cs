/*
 * Gathers one racer's material and mover components and tracks whether the player bet on it,
 * showing the bet mark to match.
 */
using UnityEngine;

//! カジノレースの走者の振舞い。移動は RaceMoveCtrl、向きと色は CharaMaterial が受け持つ
public class RaceCharaBehavior : MonoBehaviour
{
	public GameObject _betMark;		//!< 賭けている走者に出す印

	CharaMaterial _charaMat;
	RaceMoveCtrl _moveCtrl;
	bool _isBet;

	public CharaMaterial charaMat
	{
		get { return _charaMat; }
	}

	public RaceMoveCtrl moveCtrl
	{
		get { return _moveCtrl; }
	}

	//! 賭けているか。印の表示も切り替える
	public bool isBet
	{
		get { return _isBet; }
		set {
			_isBet = value;
			if (_betMark != null) {
				_betMark.SetActive(value);
			}
		}
	}

	void Awake()
	{
		_charaMat = GetComponent<CharaMaterial>();
		_moveCtrl = GetComponent<RaceMoveCtrl>();
		// A racer without a RaceMoveCtrl gets one added, so moveCtrl is set for every racer once
		// Awake has run.
		if (_moveCtrl == null) {
			_moveCtrl = gameObject.AddComponent<RaceMoveCtrl>();
		}
		_moveCtrl.Initialize(this);
	}
}
