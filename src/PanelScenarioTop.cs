/*
 * Top menu that lists the scenario categories. Initialize marks each menu entry as enabled or
 * disabled and sets its frame sprite to match. Main story chapter 2 and the side story depend on
 * quest progress and on isScenarioReady, while the other entries are always enabled. Each
 * parameterless handler calls SelectMenu. SelectMenu ignores disabled entries, and otherwise plays
 * a touch sound and sends "SelectScenario" with the ScenarioType to the sequence object. A
 * one-time guide appears while the player's scenario-guide flag is unset.
 */
using UnityEngine;

public class PanelScenarioTop : MonoBehaviour
{
    /// <summary>
    /// Indexes _menuSprite and _isMenuActive. There are two main story entries, so it does not line
    /// up with PanelScenario.ScenarioType.
    /// </summary>
    public enum MenuType
    {
        MainStory_1 = 0,
        MainStory_2 ,
        SideStory,
        Chronicle,
        Campaign,
        Event,
        Collaboration,
        CollaboStory,
		Free,
        Max
    }

    //--------------------------------------------------------
    //	Serialize
    //--------------------------------------------------------
    [SerializeField]
    public UISprite[] _menuSprite;
    [SerializeField]
    public UIScrollBar _scrollBar;

    //--------------------------------------------------------
    //	Local Variable
    //--------------------------------------------------------
    GameObject _seqObj;
    /// <summary>
    /// Same length as _menuSprite. SelectMenu reads it to ignore taps on disabled entries.
    /// </summary>
    bool[] _isMenuActive;
    
    //--------------------------------------------------------
    //	Function Behavior
    //--------------------------------------------------------
    void Start()
    {
    }

	public void Initialize( GameObject seqObj, bool isScenarioReady)
	{
		_seqObj = seqObj;
		_isMenuActive = new bool[_menuSprite.Length];

		bool isActive = false;

		// Runs over the shorter of MenuType.Max and the sprite array, so extra enum values without
		// a sprite are skipped.
		for (int i = 0; i < (int)MenuType.Max; i++)
		{
			if (i >= _menuSprite.Length)
			{
				break;
			}
			// Only these two entries are gated. When isScenarioReady is false, both stay disabled.
			if ((i == (int)MenuType.MainStory_2) || (i == (int)MenuType.SideStory))
			{
				// メニューによってちょっと回りくどくなるがこれはこれでよし
				isActive = false;

				// ScenarioReady が false なら 全メニューを非アクティブに
				if (isScenarioReady == true)
				{
					if (i == (int)MenuType.MainStory_2)
					{
						isActive = IsSecondMainOpen();
					}
                    else if(i == (int)MenuType.CollaboStory)
                    {
                        isActive = true;
                    }
					else
					{	// SideStory
						isActive = IsSideStoryOpen();
					}
				}

				_isMenuActive[i] = isActive;
				if (isActive == true)
				{
					_menuSprite[i].spriteName = MainMenuItem._menuFrameName[(int)MainMenuItem.MenuState.Active];
				}
				else
				{
					_menuSprite[i].spriteName = MainMenuItem._menuFrameName[(int)MainMenuItem.MenuState.Disable];
				}
			}
			else
			{
				_isMenuActive[i] = true;
				_menuSprite[i].spriteName = MainMenuItem._menuFrameName[(int)MainMenuItem.MenuState.Active];
			}

			// Resizes the sprite after its frame name changes.
			_menuSprite[i].MakePixelPerfect();
		}

        // SelectMenu hides the scroll bar, so it is shown again on each Initialize.
        _scrollBar.gameObject.SetActive(true);

        // はじめてお読みください
        var player = DataManager.user.player;
        // The guide appears only while the player's READ_SCENARIO_GUIDE client flag is not set.
        if (!player.CheckClientFlag(USER_FLAGS.READ_SCENARIO_GUIDE))
        {
            SetFirstScenarioInfo();
        }
    }

    /// <summary>
    /// メインストーリー２章がオープン済かどうか
    /// ※１１番目以降のエピソードにプレイ可能・クリア済のクエストが無ければ閉じている扱い
    /// </summary>
    private bool IsSecondMainOpen()
    {
        // Only main episodes from index 10 on are checked, which means the eleventh and later.
        // With 12 episodes, indexes 10 and 11 are checked. With fewer than 11, the method returns
        // false. Any quest that is playable or cleared opens the chapter.
        EpisodeInfo[] episodes = DataManager.episode.getMainEpisode();
        if (episodes == null || episodes.Length < 11)
        { 
            return false;
        }
        for (int i = 10; i < episodes.Length; ++i)
        { 
            EpisodeInfo episode = episodes[i];
            if (episode.quest == null)
            { 
                continue;
            }
            for (int q = 0; q < episode.quest.Length; ++q)
            { 
                if (DataManager.quest.isPlayable(episode.quest[q]) || DataManager.quest.isCleared(episode.quest[q]))
                {
                    // アクティブ
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// サイドストーリーが開いているかどうか
    /// </summary>
    private bool IsSideStoryOpen()
    {
        // 一つでも開いていればオープンしているとみなす
        EpisodeList[] episodes = DataManager.episode.getSideStoryEpisode();
        if (episodes == null)
        {
            return false;
        }
        for (int i = 0; i < episodes.Length; ++i)
        {
            // Only the first episode of each side story list is examined.
            EpisodeInfo episode = episodes[i].episode[0];
            if (episode.quest == null)
            { 
                continue;
            }
            for (int q = 0; q < episode.quest.Length; ++q)
            { 
                if (DataManager.quest.isPlayable(episode.quest[q]) || DataManager.quest.isCleared(episode.quest[q]))
                {
                    // アクティブ
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same check as IsSideStoryOpen, but it skips lists whose collabo flag is false.
    /// </summary>
    private bool IsCollaboStoryOpen()
    {
        // 一つでも開いていればオープンしているとみなす
        EpisodeList[] episodes = DataManager.episode.getSideStoryEpisode();
        if (episodes == null)
        {
            return false;
        }
        for (int i = 0; i < episodes.Length; ++i)
        {
            EpisodeInfo episode = episodes[i].episode[0];
            if (episode.quest == null || !episodes[i].collabo)
            { 
                continue;
            }
            for (int q = 0; q < episode.quest.Length; ++q)
            { 
                if (DataManager.quest.isPlayable(episode.quest[q]) || DataManager.quest.isCleared(episode.quest[q]))
                {
                    // アクティブ
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>はじめてお読みください</summary>
    private void SetFirstScenarioInfo()
    {
        // Shows the scenario guide under the parent object. The end callback only checks that this
        // object still exists.
        FirstDesc.ShowFirstDesc(
            // End of view
            () =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }
            },
            eFirstDescID.SCENARIO_GUIDE,
            transform.parent.gameObject,
            false);
    }

    //--------------------------------------------------------
    //  内部処理
    //--------------------------------------------------------
    /// <summary>メニュー選択時の共通処理</summary>
    void SelectMenu(MenuType menuType, PanelScenario.ScenarioType scenarioType)
    {
        // Taps on disabled entries do nothing, and they play no sound.
        if (_isMenuActive[(int)menuType] == false)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // The selection is delivered by message name to the sequence object passed to Initialize.
        _seqObj.SendMessage("SelectScenario", scenarioType);
        _scrollBar.gameObject.SetActive(false);
    }

    void FirstMainStory()
    {
        // Both main story entries map to ScenarioType.MainStory. They differ only in the static
        // chapter number set before the selection is sent.
        PanelMainStory._targetMainStory = 1;
        SelectMenu(MenuType.MainStory_1, PanelScenario.ScenarioType.MainStory);
    }
    void SecondMainStory()
    {
        PanelMainStory._targetMainStory = 2;
        SelectMenu(MenuType.MainStory_2, PanelScenario.ScenarioType.MainStory);
    }
    void SideStory()
    {
        SelectMenu(MenuType.SideStory, PanelScenario.ScenarioType.SideStory);
    }
    void Chronicle()
    {
        SelectMenu(MenuType.Chronicle, PanelScenario.ScenarioType.Chronicle);
    }
    void Campaign()
    {
        SelectMenu(MenuType.Campaign, PanelScenario.ScenarioType.Campaign);
    }
    void EventQuest()
    {
        SelectMenu(MenuType.Event, PanelScenario.ScenarioType.Event);
    }
    void Collaboration()
    {
		SelectMenu(MenuType.Collaboration, PanelScenario.ScenarioType.Collaboration);
	}
	void FreeQuest()
	{
		SelectMenu(MenuType.Free, PanelScenario.ScenarioType.Free);
	}
	void CollaboStory()
    {
        SelectMenu(MenuType.CollaboStory, PanelScenario.ScenarioType.CollaboStory);
    }
}
