/*
 * Keeps the sorted times of a motion's ExecActionEvent lines and, as playback time advances, calls
 * the owner's ExecActionEvent once for each time passed.
 */
using UnityEngine;
using System.Collections.Generic;

//! キャラのモーションイベント。モーションイベントデータ(フレーム、オプション、イベント名、ファイル名の行)の
//! ExecActionEvent のフレームに来たら持ち主(ICharaMotionEvent)の ExecActionEvent を呼ぶ
public class CharaMotionEvent
{
	ICharaMotionEvent _owner;
	List<float> _eventTimes = new List<float>();
	int _next;

	//! 広範囲スキル中は、イベントで出すエフェクトを優先して出す
	public bool EffectHighPriority;

	public CharaMotionEvent(ICharaMotionEvent owner)
	{
		_owner = owner;
		// The owner keeps this instance, which registers itself here on construction.
		_owner.setCharaMotionEvent(this);
	}

	//! 持ち主のメインの武器(持ち上げたキャラを持つ位置)
	public Transform getMainWeaponTransform()
	{
		CharaWeaponModel weapon = _owner.WeaponModelCtrl1;
		return (weapon != null && weapon._weaponTranform != null) ? weapon._weaponTranform : _owner.getBodyTransform();
	}

	//! 1行 "フレーム\tオプション\tイベント名\tファイル名..." の ExecActionEvent の時刻を登録する。
	//! フレーム欄は float のビット列の16進
	public void AddEventLine(string line)
	{
		string[] items = line.Split('\t');
		if (items.Length < 4 || items[2].IndexOf("ExecActionEvent") != 0) {
			return;
		}
		uint bits;
		if (uint.TryParse(items[0], System.Globalization.NumberStyles.HexNumber, null, out bits)) {
			// The frame field holds the hex of a float's bits, so "3F800000" becomes 1.0.
			_eventTimes.Add(System.BitConverter.ToSingle(System.BitConverter.GetBytes(bits), 0));
			// Kept in ascending order so Update can fire the events with one forward cursor.
			_eventTimes.Sort();
		}
	}

	//! 再生位置 time (秒)までに来たイベントを実行する。time が戻ったら頭から
	public void Update(float time)
	{
		// _next counts the events already fired; a time earlier than the last fired one, as when a
		// motion loops, starts over from the first event.
		if (_next > 0 && _eventTimes[_next - 1] > time) {
			_next = 0;
		}
		while (_next < _eventTimes.Count && _eventTimes[_next] <= time) {
			_next++;
			_owner.ExecActionEvent();
		}
	}
}
