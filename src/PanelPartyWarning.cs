/*
 * Fills a warning panel's title and body labels with text that explains why the current party
 * cannot sortie, and then shows the panel. SetLimitedWarning builds the text from a
 * LimitBattleData's category and parameters, looking up job and rarity names by index in two fixed
 * tables. The cost, search and conquest setters use fixed text, and Hide turns the panel off
 * again. Every setter activates _nullPanel before it writes the labels, and no state is carried
 * from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PanelPartyWarning : MonoBehaviour
{
    public GameObject _nullPanel;
    public UILabel _txtTitle;
    public UILabel _txtWarning;

	/// <summary>
	/// Job names indexed by job id 0 to 5. Index 5 is empty, and the complement loop below skips id
	/// 5, so only ids 0 to 4 can ever be listed as excluded.
	/// </summary>
	readonly string[] _jobTxt =
	{
		"戦士",
		"弓使い",
		"魔法使い",
		"僧侶",
		"騎士",
		string.Empty
	};

	/// <summary>
	/// Rarity names indexed by (int)param.rarity. Index 0 is empty, so a rarity value of 0 produces
	/// a title with no rarity name in it.
	/// </summary>
	readonly string[] _rarityTxt =
	{
		string.Empty,
		"N",
		"HN",
		"R",
		"SR",
		"SSR",
		"UR"
	};

	void Awake()
	{

	}

	void Update()
	{

	}

	/// <summary>
	/// 制限パーティ警告
	/// </summary>
	public void SetLimitedWarning(LimitBattleData limitData)
	{
		_nullPanel.SetActive(true);

		string strTitle = string.Empty;
		string strWarn = string.Empty;
		// A category that matches no case leaves both strings empty, so the title is blank and the
		// body holds only the closing line appended after the switch.
		switch (limitData.category)
		{
		case LimitBattleType.cost:
			strTitle = "コスト上限" + limitData.param.border + "のクエストです";
			strWarn = "パーティコストが出撃条件コストを超えているため\n";
			strWarn += "出撃する事が出来ません。\n";
			break;
		case LimitBattleType.job:
			int[] pjobs = limitData.param.enable_jobs;
			// The capacity of 6 matches the length of _jobTxt.
			List<int> pJobsList = new List<int>(6);
			List<int> exJobsList = new List<int>(6);

			for(int i = 0; i < pjobs.Length; ++i)
			{
				pJobsList.Add(pjobs[i]);
			}

			// Builds the complement of the enabled jobs over ids 0 to 4. For example, enable_jobs
			// {0,1} gives the excluded list {2,3,4}.
			for(int i = 0; i < 6; ++i)
			{
				if (i == 5)
				{
					continue;
				}

				if (!pJobsList.Contains(i))
				{
					exJobsList.Add(i);
				}
			}

			// Picks the shorter wording. If the allowed list is no longer than the excluded list,
			// the title names the allowed jobs with the "limited" suffix; otherwise it names the
			// excluded jobs with the "cannot be used" suffix. {0,1} gives 2 ≤ 3, so it lists jobs
			// 0 and 1. {0,1,2,3} gives 4 > 1, so it lists only job 4.
			if (pJobsList.Count <= exJobsList.Count)
			{
				for (int i = 0; i < pJobsList.Count; ++i)
				{
					strTitle += this._jobTxt[pJobsList[i]];
					// The separator goes only between names, never after the last one.
					if (i < pJobsList.Count-1 )
					{
						strTitle += "・";
					}
				}
				strTitle += "限定のクエストです";
			}
			else
			{
				for (int i = 0; i < exJobsList.Count; ++i)
				{
					strTitle += this._jobTxt[exJobsList[i]];
					if (i < exJobsList.Count-1 )
					{
						strTitle += "・";
					}
				}
				strTitle += "は使用できません";
			}

			strWarn = "条件に合っていない職業のアルカナが\n";
			strWarn += "パーティ内にいます。\n";
			break;
		case LimitBattleType.rarity:
			// The "only" comparison gives the exact-rarity title; every other compare value uses
			// the "this rarity or lower" wording.
			if (limitData.param.compare == LimitParamType.only)
			{
				strTitle = this._rarityTxt[(int)limitData.param.rarity] + "アルカナ限定のクエストです";
			}
			else
			{
				strTitle = "レアリティ" + this._rarityTxt[(int)limitData.param.rarity] + "以下限定のクエストです";
			}
			strWarn = "条件に合っていないレアリティのアルカナが\n";
			strWarn += "パーティ内にいます。\n";
			break;
		case LimitBattleType.characost:
			// Three-way split. "only" means an exact cost, "under" means an upper limit, and any
			// other value is worded as a lower limit.
			if (limitData.param.compare == LimitParamType.only)
			{
				strTitle = "キャラコスト" + limitData.param.border + "限定のクエストです";
				strWarn = "コストが出撃条件と異なるキャラが含まれているため\n";
				strWarn += "出撃する事が出来ません。\n";
			}
			else if (limitData.param.compare == LimitParamType.under)
			{
				strTitle = "キャラコスト上限" + limitData.param.border + "のクエストです";
				strWarn = "コストが出撃条件を超えたキャラが含まれているため\n";
				strWarn += "出撃する事が出来ません。\n";
			}
			else
			{
				strTitle = "キャラコスト下限" + limitData.param.border + "のクエストです";
				strWarn = "コストが出撃条件に満たないキャラが含まれているため\n";
				strWarn += "出撃する事が出来ません。\n";
			}
			break;
		case LimitBattleType.home:

			string homeTxt = string.Empty;
			bool isHomeTop = true;
			// Home ids whose lookup returns null are skipped without notice. isHomeTop makes the
			// separator appear only before the second and later names. If no id resolves, the
			// title is just the suffix.
			for (int i = 0; i < limitData.param.home.Length; ++i)
			{
				HomeDesc home = DataManager.home.find(limitData.param.home[i]);
				if (home != null)
				{
					if (!isHomeTop)
					{
						homeTxt += "・";
					}
					homeTxt += "「" + home.name + "」";
					isHomeTop = false;
				}
			}

			strTitle = homeTxt + "所属限定のクエストです";
			strWarn = "所属が出撃条件と異なるキャラが含まれているため\n";
			strWarn += "出撃する事が出来ません。\n";
			break;
		}

		// This line is appended for every category, which is why each case's body text ends in a
		// newline.
		strWarn += "条件に合わせてパーティを編成して下さい";

		_txtTitle.text = strTitle;
		_txtWarning.text = strWarn;
	}

	/// <summary>
	/// コスト警告
	/// </summary>
	public void SetCostWarning()
	{
		_nullPanel.SetActive(true);

		string strTitle = string.Empty;
		string strWarn = string.Empty;

		strTitle = "パーティコストが総コストを超えています";
		strWarn = "総コストに合わせて\n";
		strWarn += "パーティを編成してください。";

		_txtTitle.text = strTitle;
		_txtWarning.text = strWarn;
	}

    /// <summary>
    /// 探索警告
    /// </summary>
    public void SetSearchWarning()
    {
        _nullPanel.SetActive(true);

        string title = string.Empty;
        string warn = string.Empty;

        title = "探索中のキャラクターが含まれています";
        warn = " 探索中のキャラクターがいるため\n";
        warn += "出撃することができません。";

        _txtTitle.text = title;
        _txtWarning.text = warn;
    }

	/// <summary>
	/// 領土制圧 警告
	/// </summary>
    public void SetConquestWarning(ConquestWarningType type)
    {
        _nullPanel.SetActive(true);

        string title = string.Empty;
        string warn = string.Empty;

        switch (type)
        {
            case ConquestWarningType.ExpeditionParty:
                title = "出撃中の部隊です";
                warn = "他の敵拠点に出撃中のため\n";
                warn += "出撃する事が出来ません。";
                break;
            case ConquestWarningType.ExpeditionMember:
                title = "出撃中のキャラクターがいます";
                warn = "選択中の討伐隊の中に\n";
                warn += "他の敵拠点に出撃しているキャラクターがいます。\n";
                warn += "部隊を編成しなおすか、別の部隊を選択してください。";
                break;
            case ConquestWarningType.EmptyParty:
                title = "討伐隊が編成されていません";
                warn = "討伐戦では専用パーティ【討伐隊】を使用します。\n";
                warn += "左下の「討伐隊編成」から\n";
                warn += "討伐隊を編成してください。";
                break;
        }

		_txtTitle.text = title;
		_txtWarning.text = warn;
    }

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		// Only deactivates the panel; the label text is left as it was until the next setter call.
		_nullPanel.SetActive(false);
	}
}
