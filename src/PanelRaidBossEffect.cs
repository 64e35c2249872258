/*
 * Plays the boss-appearance effect with the boss level shown. Once the animation has finished, it
 * reports a single time to the target by sending the given method name.
 */
using UnityEngine;

//! マップでレイドボス出現を知らせる演出パネル。演出が終わると呼び出し元へ通知する
public class PanelRaidBossEffect : MonoBehaviour
{
	public Animation _anim;			//!< 出現演出
	public UILabel _lvLabel;		//!< ボスのレベル

	GameObject _target;
	string _callback;
	bool _playing;

	//! ボス boss_id(レベル boss_lv)の演出を用意する。終わると target に callback を送る
	public void Initialize(int boss_id, int boss_lv, GameObject target, string callback)
	{
		_target = target;
		_callback = callback;
		if (_lvLabel != null) {
			_lvLabel.text = "Lv" + boss_lv;
		}
	}

	public void StartEffect()
	{
		gameObject.SetActive(true);
		if (_anim != null) {
			_anim.Play();
		}
		_playing = true;
	}

	void Update()
	{
		// Without an Animation component, the callback fires on the first frame after StartEffect.
		if (!_playing || (_anim != null && _anim.isPlaying)) {
			return;
		}
		_playing = false;
		if (_target != null) {
			_target.SendMessage(_callback);
		}
	}
}
