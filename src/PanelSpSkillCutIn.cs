/*
 * Shows a cut-in with the character name and, from two chains up, the chain count, then hides it
 * by itself once CutInTime seconds of frame time have passed.
 */
using UnityEngine;

//! バトルでスキル発動時に出るカットイン。CutInTime 秒で消える
public class PanelSpSkillCutIn : MonoBehaviour
{
	const float CutInTime = 1.5f;		//!< カットインの長さ

	public GameObject _root;			//!< カットインの表示物
	public UILabel _nameLabel;			//!< キャラ名
	public UILabel _chainLabel;			//!< スキルチェイン数

	float _time;

	//! param のキャラのカットインを始める。chain_num が2以上ならチェイン数も出す
	public void SetCutIn(BattleParam param, int chain_num, BattleBossPattern pattern)
	{
		// Calling again during a cut-in restarts the full 1.5 seconds.
		_time = CutInTime;
		if (_root != null) {
			_root.SetActive(true);
		}
		if (_nameLabel != null) {
			_nameLabel.text = param.dispName;
		}
		if (_chainLabel != null) {
			_chainLabel.gameObject.SetActive(chain_num >= 2);
			_chainLabel.text = chain_num + " Chain";
		}
	}

	public bool IsCutInEnd()
	{
		// This is also true before the first SetCutIn, because _time starts at 0.
		return _time <= 0.0f;
	}

	void Update()
	{
		if (_time <= 0.0f) {
			return;
		}
		_time -= Time.deltaTime;
		if (_time <= 0.0f && _root != null) {
			_root.SetActive(false);
		}
	}
}
