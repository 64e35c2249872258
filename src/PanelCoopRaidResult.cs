using System.Text;
using UnityEngine;

/// <summary>
/// Result of a cooperative raid, for the raid the town put in DataManager.raid.clientData: the
/// boss, whether it was defeated, and each attacker's damage. A tap on the window calls the
/// callback given to BringIn.
/// </summary>
public class PanelCoopRaidResult : MonoBehaviour
{
	public UITweener _tweener;
	public GameObject _touchBlock;
	public UILabel _labelBossName;
	public UILabel _labelResult;
	public UILabel _labelAttackers;

	private System.Action<bool> _callback;
	private bool _destroy;

	public void Initialize()
	{
		RaidInfo info = DataManager.raid.clientData.coopRaidInfo;
		if (info == null || info.boss_param == null) {
			return;
		}
		_labelBossName.text = info.boss_param.name + "　Lv." + info.boss_param.lv;
		_labelResult.text = info.smashed ? "討伐成功" : "討伐失敗";

		StringBuilder attackers = new StringBuilder();
		if (info.attacker != null) {
			foreach (RaidAttacker attacker in info.attacker) {
				attackers.Append(attacker.name).Append("　").Append(attacker.damage).Append("\n");
			}
		}
		_labelAttackers.text = attackers.ToString().TrimEnd('\n');
	}

	void Update()
	{
		// The back key acts like close while the window is shown.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _tweener.direction == AnimationOrTween.Direction.Forward) {
			OnTapClose();
		}
	}

	public void BringIn(System.Action<bool> callback)
	{
		_callback = callback;
		_touchBlock.SetActive(true);
		_tweener.ResetForward();
		_tweener.Play(true);
	}

	public void Dismiss()
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		_destroy = true;
	}

	private void OnTapClose()
	{
		if (_callback == null) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		System.Action<bool> callback = _callback;
		_callback = null;
		callback(true);
	}

	private void TweenEventReceiver()
	{
		if (!_destroy || _tweener.direction == AnimationOrTween.Direction.Forward) {
			return;
		}
		gameObject.SetActive(false);
		NGUITools.Destroy(gameObject);
	}
}
