using UnityEngine;

/// <summary>
/// Window telling that a cooperative raid can no longer be played: the boss was defeated or its
/// time ran out. Closing it calls the callback given to BringIn.
/// </summary>
public class PanelCoopRaidPlayEnd : MonoBehaviour
{
	public UITweener _tweener;
	public GameObject _touchBlock;
	public UILabel _labelBossName;
	public UILabel _labelMessage;

	private System.Action<bool> _callback;
	private MapTextureManager _texManager;
	private bool _destroy;

	public void Initialize(MapTextureManager mapTexManager, RaidInfo info)
	{
		_texManager = mapTexManager;
		// With null info the labels keep their prefab contents.
		if (info == null || info.boss_param == null) {
			return;
		}
		_labelBossName.text = info.boss_param.name + "　Lv." + info.boss_param.lv;
		if (info.smashed) {
			_labelMessage.text = "このボスは既に討伐されました";
		}
		else {
			_labelMessage.text = "このボスとの戦いは終了しました";
		}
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
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		System.Action<bool> callback = _callback;
		_callback = null;
		callback(true);
	}

	private void TweenEventReceiver()
	{
		if (!_destroy || _tweener.direction == AnimationOrTween.Direction.Forward) {
			return;
		}
		_texManager = null;
		gameObject.SetActive(false);
		NGUITools.Destroy(gameObject);
	}
}
