using UnityEngine;

/// <summary>
/// A story or chain quest banner of the home and world map banner lists: it shows the quest's name,
/// opens and closes with its tab, and sends SelectBanner with its info to the parent when tapped.
/// When its closing animation ends it tells the parent (finishStoryBannerAnimation), which hides it.
/// </summary>
public class TopBannerChain : MonoBehaviour
{
	public GameObject _nullBanner;
	public UILabel _txtQuestName;
	public UITweener _tweener;

	private GameObject _parent;
	private BannerInfo _info;

	public void Initialize(GameObject parent, BannerInfo info)
	{
		_parent = parent;
		_info = info;
		QuestDigest digest = DataManager.quest.findDigest(info.quest_id);
		_txtQuestName.text = (digest != null) ? digest.name : string.Empty;
	}

	public BannerType getBannerType()
	{
		return _info.type;
	}

	public void startAnimation(bool open)
	{
		_tweener.Play(open);
	}

	private void TweenEnd()
	{
		if (_tweener.direction == AnimationOrTween.Direction.Forward) {
			return;
		}
		_parent.SendMessage("finishStoryBannerAnimation", SendMessageOptions.DontRequireReceiver);
	}

	private void OnClick()
	{
		_parent.SendMessage("SelectBanner", _info, SendMessageOptions.DontRequireReceiver);
	}
}
