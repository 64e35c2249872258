using UnityEngine;
using System.Collections.Generic;

//! モーションイベントデータ(フレーム、オプション、イベント名、ファイル名の行)で、再生中のモーションの
//! イベントフレームに来たら持ち主(ICharaMotionEvent)の ExecActionEvent を呼ぶ
public class CharaMotionEvent
{
	ICharaMotionEvent _owner;
	List<float> _eventTimes = new List<float>();
	int _next;

	public CharaMotionEvent(ICharaMotionEvent owner)
	{
		_owner = owner;
		_owner.setCharaMotionEvent(this);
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
			_eventTimes.Add(System.BitConverter.ToSingle(System.BitConverter.GetBytes(bits), 0));
			_eventTimes.Sort();
		}
	}

	//! モーションの頭から再生し直す
	public void Restart()
	{
		_next = 0;
	}

	//! 再生位置 time (秒)までに来たイベントを実行する
	public void Update(float time)
	{
		while (_next < _eventTimes.Count && _eventTimes[_next] <= time) {
			_next++;
			_owner.ExecActionEvent();
		}
	}
}
