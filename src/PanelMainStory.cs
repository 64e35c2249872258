/*
 * Drives the main-story page, split into two parts by the static _targetMainStory: part 1 lists
 * episodes 0 to 9, and part 2 lists episodes from 10 on. SetScenarioPage shows either the episode
 * list, cut off at the episode of the next main quest, or the quests of one episode. The quest
 * list can also be reached directly by setting the static _targetQuestID before the page opens. In
 * that list, rows before the player's progress are Active, the next is Current and later ones
 * Disable, and fully played episodes also show their story text. SetCurrentEffect, SetNextEffect
 * and IsEffectDone step an effect from the target quest's row to the next one.
 */
#define _USE_FOX_
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------------
/*
 *  @class PanelMainStory
 *  @brief メインストーリーパネル
 */
//--------------------------------------------------------------
public class PanelMainStory : PanelScenarioBase
{
	//--------------------------------------------------------------
	public static int _targetQuestID = -1;
	/// <summary>
	/// 1 limits the episode list to indices 0-9, any other value to 10 and above; being static, it
	/// keeps its value between panel instances, like _targetQuestID.
	/// </summary>
	public static int _targetMainStory = 1;
	/// <summary>
	/// Indexes _nullStorySwitch: the Yes object is shown with the story text of a fully played
	/// episode, the No object otherwise.
	/// </summary>
	private enum StoryType
	{
		Yes = 0,
		No,

		StoryType_Max
	};

	public UILabel _txtMainNo;
	public GameObject _chapterLabel;
	public UILabel _txtEpisode;
	public GameObject _nullEpisodeNum;
	public UIDraggablePanel _panelScrollMenu;
	public GameObject _nullScrollTxt;
	public UIGrid _scrollGrid;
	public UIScrollBar _scrollBar;
	public GameObject[] _nullStorySwitch;
	public UILabel _labelStory;
	public UIDraggablePanel _draggablePanelStory;

	private List<MainMenuItem> _menuItems;
	private int _targetEpisodeIdx;
	private int _targetQuestIdx;
	private float _lastEpisodeScrollVal;
	private bool _hideScrollBar;

	private float _borderTop;
	private float _borderBtm;
	//--------------------------------------------------------------

	//--------------------------------------------------------------
	//!
	public override void Initialize(PanelScenario panelScenario)
	{
		base.Initialize(panelScenario);

		_menuItems = new List<MainMenuItem>();
		_targetEpisodeIdx = -1;
		_targetQuestIdx = -1;
		_lastEpisodeScrollVal = 0.0f;

		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = false;

		_type = MenuType.SelectEpisode;


		GameObject uiRoot = GameObject.Find("UI_Root");
		float ry = uiRoot.transform.localScale.y;
		_borderTop = 400.0f * ry;
		_borderBtm = -400.0f * ry;
	}

	//--------------------------------------------------------------
	//!
	public override void SetScenarioPage()
	{
		// A preset quest ID overrides the episode: its EpisodeDesc gives the index and the quest
		// list opens directly. For example, a quest in episode index 12 switches to part 2.
		if (_targetQuestID > 0)
		{
			EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(_targetQuestID);
			_targetEpisodeIdx = episodeDesc.index;
		}

		if (_targetEpisodeIdx >= 0)
		{
			if(_targetEpisodeIdx >= 10) { _targetMainStory = 2; }
			// Set here because this path can skip SelectMenu, where the level normally changes.
			_type = MenuType.SelectQuest;
			CreateQuestList();
		}
		else
		{
			CreateEpisodeList();
		}

		_panelScenario.SetCategory(PanelScenario.ScenarioType.MainStory);
	}

	//--------------------------------------------------------------
	//!
	public override void SelectMenu(GameObject menuItem)
	{
		MainMenuItem data = menuItem.GetComponent<MainMenuItem>();
		switch (_type)
		{
			case MenuType.SelectEpisode:
				{
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					_targetEpisodeIdx = data.GetIndex();
					// Clears any preset quest so SetScenarioPage does not override the episode
					// chosen now.
					_targetQuestID = -1;
					_type = MenuType.SelectQuest;
					_lastEpisodeScrollVal = _scrollBar.scrollValue;
					_scrollBar.gameObject.SetActive(false);
					_panelScenario.ChangeScenario(PanelScenario.ScenarioType.MainStory);

				}
				break;

			case MenuType.SelectQuest:
				{
					int idx = data.GetIndex();
					// One tap is enough here; the row decides whether its drama may play.
					if (_menuItems[idx].IsDramaPlayable())
					{
						// ドラマ再生
						SoundManager.GetSePlayer().PlaySE("SE_FIX");
						_targetQuestID = _menuItems[idx].GetQuestID();
						_panelScenario.PlayQuestDrama(_targetQuestID);
					}
				}
				break;
		}
	}

	//--------------------------------------------------------------
	//!
	public override void ResetPanel()
	{
		_type = MenuType.SelectEpisode;
		_targetQuestID = -1;
		_targetEpisodeIdx = -1;
	}



	//--------------------------------------------------------------
	//!
	public override bool Back()
	{
		// Read before ResetPanel, which overwrites it.
		MenuType type = _type;
		ResetPanel();
		switch (type)
		{
			case MenuType.SelectEpisode:
				{
					_lastEpisodeScrollVal = 0.0f;
				}
				break;

			case MenuType.SelectQuest:
				{
					_panelScenario.ChangeScenario(PanelScenario.ScenarioType.MainStory);
				}
				break;
		}
		_scrollBar.gameObject.SetActive(false);
		return true;
	}

	//--------------------------------------------------------------
	//!
	public override void HideScrollBar()
	{
		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = true;
	}



	

	//--------------------------------------------------------------
	//!
	public override void SetCurrentEffect()
	{
		// Guards the index kept by CreateQuestList or SetNextEffect; an out-of-range value asserts
		// and plays nothing.
		if (_targetQuestIdx < 0 || _targetQuestIdx >= _menuItems.Count)
		{
			DebugUtils.Assert(false, "PanelMainStory.SetCurrentEffect(): idx = " + _targetQuestIdx);
			return;
		}

		_menuItems[_targetQuestIdx].SetEffect(0.05f, MainMenuItem.MenuState.Active);
	}

	public override bool SetNextEffect()
	{
		// targetQuestIDが最終話かチェック
		if( DataManager.episode.isLastEpisode(_targetQuestID) ){
			// On the last episode the story moves on through FoxSupport with the next episode
			// index. The effect target is dropped, and false tells the caller there is no next
			// row.
			EpisodeDesc desc = DataManager.episode.getEpisodeDesc(_targetQuestID);
			if( desc != null ){
				FoxSupport.ProceedStory(desc.index + 1);
			}
			_targetQuestIdx  = -1;
			_panelScrollMenu.ResetPosition();
			return false;
		}
		
		EpisodeInfo epInfo = DataManager.episode.getMainEpisodeInfo(_targetEpisodeIdx);
		// When there is no next row this returns true without moving, so the target stays on the
		// current row.
		int nextQuestIdx = _targetQuestIdx + 1;
		if (epInfo == null || nextQuestIdx < 0 || nextQuestIdx >= _menuItems.Count)
		{
			// NOTE: 次がない場合はターゲットに関しては進めないで処理終了。
			DebugUtils.Assert(false, "PanelMainStory.SetNextEffect(): idx = " + nextQuestIdx);
			return true;
		}

		_menuItems[nextQuestIdx].SetEffect();
		_targetQuestIdx = nextQuestIdx;
		_menuItems[nextQuestIdx].SetMenuState(MainMenuItem.MenuState.Current, MainMenuItem.ButtonActiveState.ActiveOnly);

		// サブタイトルの更新
		string subTitle = "第" + (nextQuestIdx + 1) + "話\n";
		// Example: nextQuestIdx 2 gives 第3話, a newline, then epInfo.title[2]; title is indexed by
		// row, so it needs at least as many entries as the quest list.
		subTitle += epInfo.title[nextQuestIdx];
		_menuItems[nextQuestIdx].SetTitle(subTitle);

		return true;
	}

	//--------------------------------------------------------------
	//!
	public override bool IsEffectDone()
	{
		// An invalid target asserts and counts as done.
		if (_targetQuestIdx < 0 || _targetQuestIdx >= _menuItems.Count)
		{
			DebugUtils.Assert(false, "PanelMainStory.IsEffectDone(): _targetQuestIdx = " + _targetQuestIdx);
			return true;
		}
		return _menuItems[_targetQuestIdx].IsEffectEnd();
	}


	//--------------------------------------------------------------
	//!
	private bool isClearedRouteQuest(QuestDigest quest)
	{
		// True for a route quest in its last chapter; both list builders use it to count a cleared
		// final route branch one episode or step further.
		return (quest.isRouteQuest && quest.isLastChapter());
	}



	//--------------------------------------------------------------
	//!
	private void CreateEpisodeList()
	{
		_nullStorySwitch[(int)StoryType.Yes].SetActive(false);
		_nullStorySwitch[(int)StoryType.No].SetActive(true);

		_panelScenario.SetPageType(true);
		_txtMainNo.text = _targetMainStory.ToString();
		_chapterLabel.SetActive(false);


		EpisodeInfo[] epInf = DataManager.episode.getMainEpisode();
		
		QuestDigest nq = DataManager.quest.nextMainQuest;
		// Defaults to the episode count, so with no next main quest every episode in the part's
		// range is listed and none is Current.
		int lastEpisodeIdx = epInf.Length;
		if (nq != null)
		{
			EpisodeDesc nextEpDesc = DataManager.episode.getEpisodeDesc(nq.quest_id);
			if (nextEpDesc != null)
			{
				// Example: a next quest in episode index 4 lists rows up to 4 with row 4 Current;
				// once the final route branch is cleared this becomes 5.
				lastEpisodeIdx = nextEpDesc.index;
				if (isClearedRouteQuest(nq) && DataManager.episode.isLastEpisode(nq.quest_id))
				{	// 最後のルート分岐のクリア時には、次のエピソードのリストを表示したい
					lastEpisodeIdx += 1;
				}
			}
			else
			{
				nq = null;
			}
		}

		int mcnt = _menuItems.Count;
		int idx = 0;
		GameObject bobj = null;
		MainMenuItem data = null;

		int start = 0;
		int end = epInf.Length;
		// Part 1 covers indices 0 to 9; any other part runs from 10 to the end of epInf.
		if (_targetMainStory == 1)
		{
			end = 10;
		}
		else
		{
			start = 10;
		}

		GameObject grid = _scrollGrid.gameObject;
		GameObject prefab = null;
		for (int i = start; i < end; ++i)
		{
			// Episodes after the one holding the next main quest are not listed yet.
			if (i > lastEpisodeIdx)
			{
				break;
			}

			if (idx >= mcnt)
			{
				if(prefab == null)
				{
					prefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
				}
				bobj = NGUITools.AddChild(grid, prefab);
				data = bobj.GetComponent<MainMenuItem>();
				data.InitMenuItem(this, _borderTop, _borderBtm);
				_menuItems.Add(data);
			}
			else
			{
				data = _menuItems[idx];
				data.gameObject.SetActive(true);
			}

			// Row names use the episode index, e.g. 12 gives MainMenuItem_012, while idx is the
			// pool slot.
			data.name = string.Format("MainMenuItem_{0:D3}", i);
			data.SetActiveBase(false);

			MainMenuItem.MenuState menuType = MainMenuItem.MenuState.Active;
			if (i == lastEpisodeIdx)
			{
				menuType = MainMenuItem.MenuState.Current;
			}

			// The row gets the episode index i, not the pool slot; SelectMenu stores it back as
			// _targetEpisodeIdx.
			data.SetEpisode(i, epInf[i], menuType);
			++idx;
		}

		for (int i = idx; i < mcnt; ++i)
		{
			_menuItems[i].gameObject.SetActive(false);
		}

		_scrollGrid.Reposition();
		_panelScrollMenu.ResetPosition();

		if (_hideScrollBar == false)
		{
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
			_scrollBar.scrollValue = _lastEpisodeScrollVal;
		}
	}

	//--------------------------------------------------------------
	//!
	private void CreateQuestList()
	{
		EpisodeInfo[] epInf = DataManager.episode.getMainEpisode();
		EpisodeInfo epInfo = epInf[_targetEpisodeIdx];

		_txtMainNo.text = _targetMainStory.ToString();
		_chapterLabel.SetActive(true);
		// Number within the part: index 12 gives 13, shown as 3.
		int ep = _targetEpisodeIdx + 1;
		if (ep > 10)
		{
			ep -= 10;
		}
		_txtEpisode.text = ep.ToString();

		int[] qList = epInfo.quest;
		bool isStory = false;
		int step = 0;

		QuestDigest nq = DataManager.quest.nextMainQuest;
		EpisodeDesc epDesc = null;
		int nextEpisodeIdx = epInf.Length;
		if (nq != null)
		{
			epDesc = DataManager.episode.getEpisodeDesc(nq.quest_id);
			if (epDesc != null)
			{
				nextEpisodeIdx = epDesc.index;
				// The extra count is skipped when the preset quest is the next quest itself.
				if (_targetQuestID != nq.quest_id
					&& isClearedRouteQuest(nq) && DataManager.episode.isLastEpisode(nq.quest_id))
				{	// 最後のルート分岐のクリア時には、エピソードの段階を余分にカウントしている
					nextEpisodeIdx += 1;
				}
			}
			else
			{
				nq = null;
			}
		}

		// isStory marks an episode already played through: every quest row is Active and the story
		// text is shown. Otherwise step is the number of quests done, plus one after a cleared
		// route branch.
		if (_targetEpisodeIdx < nextEpisodeIdx)
		{	// 表示対象エピソードがプレイ済みの場合
			isStory = true;
			step = qList.Length;
		}
		else if(epDesc != null)
		{	// 未プレイで有効なクエスト段階
			step = epDesc.step;
			if (isClearedRouteQuest(nq))
			{
				step += 1;
			}
		}

		_targetQuestIdx = -1;
		int mcnt = _menuItems.Count;
		int idx = 0;
		GameObject bobj = null;
		MainMenuItem data = null;

		MainMenuItem.MenuState menuType;
		GameObject grid = _scrollGrid.gameObject;
		GameObject prefab = null;
		for (int i = 0; i < qList.Length; ++i)
		{
			if (i >= mcnt)
			{
				if(prefab == null)
				{
					prefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
				}
				bobj = NGUITools.AddChild(grid, prefab);
				data = bobj.GetComponent<MainMenuItem>();
				data.InitMenuItem(this, _borderTop, _borderBtm);
				_menuItems.Add(data);
			}
			else
			{
				data = _menuItems[i];
				data.gameObject.SetActive(true);
			}

			data.name = string.Format("MainMenuItem_{0:D3}", i);
			data.SetActiveBase(false);

			menuType = MainMenuItem.MenuState.Disable;
			// The preset quest becomes Current and step drops by one, shifting later rows down a
			// state. Example with five quests all played: step 5, a target at row 2 makes step 4,
			// so row 3 is Active and row 4 Current. isStory is cleared so the list is shown
			// instead of the story.
			if (_targetQuestID == qList[i])
			{
				menuType = MainMenuItem.MenuState.Current;
				_targetQuestIdx = i;
				--step;
				isStory = false;
			}
			else if (i < step)
			{
				menuType = MainMenuItem.MenuState.Active;
			}
			else if (i == step)
			{
				menuType = MainMenuItem.MenuState.Current;
			}

			data.SetQuest(i, qList[i], menuType);
			++idx;
		}

		// Hides pooled rows left over from a longer earlier list.
		for (int i = idx; i < mcnt; ++i)
		{
			_menuItems[i].gameObject.SetActive(false);
		}


		_scrollGrid.Reposition();
		_panelScrollMenu.ResetPosition();
		// With a preset quest, the list scrolls to it, its row is forced to Current with only the
		// active button, and drama icons are turned off on every pooled row.
		if (_targetQuestIdx >= 0)
		{
			SetFocus(_targetQuestIdx);
			_menuItems[_targetQuestIdx].SetMenuState(MainMenuItem.MenuState.Current, MainMenuItem.ButtonActiveState.ActiveOnly);
			foreach ( var typ in _menuItems) { typ.SetDramaIcon(false); }
		}


		_panelScenario.SetPageType(isStory);

		if (isStory)
		{
			_nullStorySwitch[(int)StoryType.Yes].SetActive(true);
			_nullStorySwitch[(int)StoryType.No].SetActive(false);
			if (DataManager.story != null)
			{
				// Text is looked up by part and displayed episode number, e.g. part 2, episode 3.
				_labelStory.text = DataManager.story.GetText(_targetMainStory, ep);
				_draggablePanelStory.ResetPosition();
				// A collider sized to the text lets the story be dragged; its center z is zeroed.
				BoxCollider col = NGUITools.AddWidgetCollider(_nullScrollTxt);
				Vector3 center = col.center;
				center.z = 0.0f;
				col.center = center;
			}

		}
		else
		{
			_nullStorySwitch[(int)StoryType.Yes].SetActive(false);
			_nullStorySwitch[(int)StoryType.No].SetActive(true);
		}


		if (_hideScrollBar == false)
		{
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
		}
	}
	/// <summary>
	/// Rows 0 to 2 stay where they are; later rows move the panel by (index-1) cell heights less
	/// 10, e.g. cellHeight 100 and index 4 give 290.
	/// </summary>
	private void SetFocus(int index)
	{
		// どこでもいいからセットしたい
		if (index <= 2)
		{
			return;
		}
		float grdHeight = _scrollGrid.cellHeight * (index - 1);
		grdHeight -= 10.0f;
		_panelScrollMenu.MoveRelative(new Vector3(0.0f, (float)grdHeight, 0.0f));
	}

	//--------------------------------------------------------------
	//!
	private void DestroyMenuItems()
	{
		// Destroys from the end, then clears, leaving an empty pool that later list builds refill
		// from the prefab.
		for (int i = _menuItems.Count - 1; i >= 0; --i)
		{
			GameObject.DestroyImmediate(_menuItems[i].gameObject);
		}
		_menuItems.Clear();
	}
}
