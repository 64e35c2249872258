/*
 * Fills one reward row from a quest: its name, its coin cost, and how many gold, silver and copper
 * rewards it lists.
 */
using UnityEngine;

//! カジノのクエストごとの報酬一覧の1枚(クエスト名、必要コイン、金・銀・銅の報酬数)
public class CasinoRewardSelItem : MonoBehaviour
{
	public UILabel _nameLabel;
	public UILabel _coinLabel;
	public UILabel _goldLabel;
	public UILabel _silverLabel;
	public UILabel _copperLabel;

	MapTextureManager _texManager;
	GameObject _parent;
	QuestDigest _quest;

	public void Initialize(MapTextureManager tex_manager, GameObject parent, QuestDigest quest)
	{
		_texManager = tex_manager;
		_parent = parent;
		ChangeRewardData(quest);
		InitDispData();
	}

	//! 表示するクエストを替える(表示は InitDispData で更新)
	public void ChangeRewardData(QuestDigest quest)
	{
		// Only stores the quest; the labels change the next time InitDispData is called.
		_quest = quest;
	}

	public void InitDispData()
	{
		_nameLabel.text = _quest.name;
		_coinLabel.text = _quest.casino_coin.ToString();
		CasinoRewardData reward = _quest.casino_reward;
		// A missing reward set or a missing list counts as 0.
		_goldLabel.text = count(reward != null ? reward.gold : null).ToString();
		_silverLabel.text = count(reward != null ? reward.silver : null).ToString();
		_copperLabel.text = count(reward != null ? reward.copper : null).ToString();
	}

	static int count(RewardData[] list)
	{
		return (list != null) ? list.Length : 0;
	}
}
