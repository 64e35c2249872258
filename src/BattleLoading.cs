/*
 * Runs the battle loading screen. Awake hides the character node and caches this object's
 * Animation, and Start moves the object to local z -20. Show reveals the character node and can
 * add a tips dialog under the tips panel; the one-argument Show picks the text itself through
 * GetTipsInfo, which filters the tips table by battle mode, map state and quest data.
 * ShowBattleStart turns the start logo on with a sound effect. HideStart plays the closing
 * animation and dismisses the dialog, and the caller then polls isFInish until that animation
 * stops, at which point the whole object is deactivated.
 */
using UnityEngine;

public class BattleLoading : MonoBehaviour {
    public GameObject _panelTipsPos;			//	メッセージテキストを置くパネル
    public GameObject _panelStartLogo;
    public GameObject _charaNode;

    /// <summary>
    /// Dialog created by Show; HideStart dismisses it and clears this field, so it is non-null only
    /// while a tip dialog is on screen.
    /// </summary>
    private PanelCommonDialog _cmnDialog;
    /// <summary>
    /// Animation on this same object: HideStart plays it and isFInish polls it to tell when the
    /// loading screen may close.
    /// </summary>
    private Animation _finishAnim;
    private Transform _myTransform = null;
    private GameObject _myGameObject = null;
	
	//─────────────────────────────────
    public GameObject cachedGameObject
    {
        get
        {
            return _myGameObject;
        }
    }

    public Transform cachedTransform
    {
        get
        {
            return _myTransform;
        }
    }
	public void Awake()
    {
        _myTransform = transform;
        _myGameObject = gameObject;
		_finishAnim = GetComponent<Animation>();
        // The character stays hidden until one of the Show overloads activates it.
        _charaNode.SetActive( false );
	}

    public void Start()
    {
	    // キャラ距離
	    Vector3 vOffsetPos = cachedTransform.localPosition;
	    // Only z changes; x and y keep their scene values, and the whole vector is written back
	    // because a Transform's position cannot be edited component by component.
	    vOffsetPos.z = -20.0f;
		cachedTransform.localPosition = vOffsetPos;
    }

	//─────────────────────────────────
	public void OnDestroy()
	{
        _panelTipsPos = null;
        _panelStartLogo = null;
        _cmnDialog = null;
	}

    //─────────────────────────────────
    public void Show( bool bDispTips )
    {
        // Both Show overloads hide the start logo; only ShowBattleStart turns it on again.
        _panelStartLogo.SetActive( false );
        _charaNode.SetActive( true );

        // With bDispTips false, or with no tips panel assigned, only the character node is shown
        // and _cmnDialog keeps its previous value.
        if ( bDispTips )
        {
            if ( _panelTipsPos != null )
            {
                // The common dialog prefab is loaded from Resources and instantiated as a child of
                // the tips panel, so it appears inside that panel.
                GameObject commonNcp = NGUITools.AddChild(_panelTipsPos, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
                _cmnDialog = commonNcp.GetComponent<PanelCommonDialog>();

		        //ヒント文取得
                sTipsInfo dispTipsData;
                // GetTipsInfo assigns its out value on every path, falling back to the built-in
                // table when no filter matched.
                GetTipsInfo( out dispTipsData );

				// The result callback does nothing; the dialog is closed from HideStart.
				_cmnDialog.SetCommonDialog(
					(result) =>
					{
						return;
					},
                    PanelCommonDialog.TitleType.Texture,
                    "com_gui_Caption_Tips",
                    dispTipsData.text,
                    false,
                    false
				);
				// Background fade and tweener are switched off for the loading screen; HideStart
				// turns the tweener back on after dismissing.
				_cmnDialog.EnableFadeBG(false);
				_cmnDialog.EnableTweener(false);
            }
        }
    }

	//─────────────────────────────────
	public void Show( bool bDispTips, string tips_text )
	{
		// Same flow as the other overload, but the caller supplies the tip text, so no filtering
		// takes place.
		_panelStartLogo.SetActive( false );
		_charaNode.SetActive( true );
		
		if( !bDispTips )
		{
			return;
		}
		
		//── TIPS 表示 ──
		if( _panelTipsPos != null )
		{
            GameObject commonNcp = NGUITools.AddChild(_panelTipsPos, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _cmnDialog = commonNcp.GetComponent<PanelCommonDialog>();
			
			_cmnDialog.SetCommonDialog(
					(result) =>
					{
                        return;
					},
                    PanelCommonDialog.TitleType.Texture,
                    "com_gui_Caption_Tips",
                    tips_text,
                    false,
                    false
					);
			_cmnDialog.EnableFadeBG(false);
			_cmnDialog.EnableTweener(false);
		}
	}
    //─────────────────────────────────
	// battle startを表示する
	public void ShowBattleStart()
	{
		_panelStartLogo.SetActive( true );
		SoundManager.GetSePlayer().PlaySE( "SE_BATTLE_START" );
	}

	//─────────────────────────────────
	public void HideStart()
	{
		// Starts the closing animation, which isFInish then watches.
		_finishAnim.Play();
		if( _cmnDialog != null )
		{
			// After Dismiss the tweener that Show disabled is re-enabled, and the field is cleared
			// so a second HideStart only replays the animation.
			_cmnDialog.Dismiss( true );
			_cmnDialog.EnableTweener(true);
			_cmnDialog = null;
		}
	}
	//─────────────────────────────────
	public bool isFInish()
	{
		// Returns true as soon as the animation is not playing, including before HideStart if
		// nothing is running; the object is deactivated at that moment.
		if( _finishAnim.isPlaying == false )
		{
			cachedGameObject.SetActive( false );
			return true;
		}
		return false;
	}

	//─────────────────────────────────
	private void GetTipsInfo( out sTipsInfo tipe_info )
	{
        // Tips from DataManager are used when that list exists; otherwise the built-in TipsText
        // table is filtered.
        sTipsInfo[] tipsList = null;
        if( DataManager.tips.tipsList != null )
        {
            tipsList = DataManager.tips.tipsList;
        }
        else
        {
            tipsList = TipsText._data;
        }
        System.Collections.Generic.List<sTipsInfo> disp_list = new System.Collections.Generic.List<sTipsInfo>();
		
        // is_final_selected starts true and becomes false once a category claims the tip. The
        // fixed-helper, mission, enemy-set, town and area checks run only while it is still true,
        // so they act as fallbacks in that order.
        bool is_final_selected = true;
        int battle_chapter = 0;


        // Uzu, raid boss, cover event area, conquest and total war each clear the flag whenever
        // their condition holds, even when no tip carries the matching tag. These blocks are
        // independent, so their lists add up, and a tip tagged for several matching blocks is
        // added once per block, which raises its chance in the draw.
        if( DataManager.battle.getBattleMode() == BattleMode.Uzu ) 
        {
            is_final_selected = false;
            foreach( sTipsInfo wk in tipsList )
            {
                if( wk.uzu )
                {
                    disp_list.Add(wk);
                }
            }
        }
        if( DataManager.battle.getBattleMode() == BattleMode.RaidBoss )
        {
            is_final_selected = false;
            foreach ( sTipsInfo wk in tipsList )
            {
                // The anger check does not depend on wk, so every tip in the pass is tested
                // against the same tag: raidanger while the boss is angry, raid otherwise.
                if (DataManager.raid.isCurrentBossAnger())
                {
                    if (wk.raidanger)  disp_list.Add(wk);
                }
                else 
                {
                    if (wk.raid) disp_list.Add(wk);
                }
            }

        }
        if( SeqMap.isCoverEventArea )
        {
            is_final_selected = false;
            foreach( sTipsInfo wk in tipsList )
            {
                if( wk.cover ) {
                    disp_list.Add( wk );
                }
            }
        } 
        if (DataManager.battle.getBattleMode() == BattleMode.Conquest)
        {
            is_final_selected = false;
            foreach (sTipsInfo wk in tipsList)
            {
                if (wk.conquest) 
                {
                    disp_list.Add(wk);
                }
            }
        }
        // Total war tips also need client data with a chosen target, meaning selected_target_id is
        // not -1.
        if( DataManager.totalwar.clientData != null && DataManager.totalwar.clientData.selected_target_id != -1 && DataManager.battle.getBattleMode() == BattleMode.TotalWar )
        {
            is_final_selected = false;
            foreach( sTipsInfo wk in tipsList )
            {
                if( wk.totalwar )
                {
                    disp_list.Add( wk );
                }
            }
        }

        if (DataManager.quest.lastPlayedQuest != null)
        {
            int quest_id = DataManager.quest.lastPlayedQuest.quest_id;

            // Big-field tips are added when field_type is 1 but leave the flag set, so later
            // fallbacks can still add more tips.
            if( DataManager.battle.field_type == 1 )
            {
                foreach( sTipsInfo wk in tipsList )
                {
                    if( wk.bigfield )
                    {
                        disp_list.Add( wk );
                    }
                }
            }

            // Casino clears the flag for any casino quest, whether or not a tip is tagged casino.
            if( is_final_selected && DataManager.quest.lastPlayedQuest.is_casino )
            {
                is_final_selected = false;

                foreach (sTipsInfo wk in tipsList)
                {
                    if (wk.casino)
                    {
                        disp_list.Add(wk);
                    }
                }
            }

            // Unlike the earlier categories, fixed-helper and mission tips clear the flag only
            // when at least one tagged tip is found.
            if( is_final_selected )
            {
                // 専用助っ人使用クエストチェック
                bool result = DataManager.quest.IsExistFixedHelper(quest_id);
                if (result)
                {
                    foreach(sTipsInfo wk in tipsList)
                    {
                        if (wk.fixedhelper)
                        {
                            is_final_selected = false;
                            disp_list.Add(wk);
                        }
                    }
                }
            }
            if( is_final_selected )
            {
                // The index from IsMissionExist goes to FindDigest; a null digest skips the
                // mission tips.
                int idx = DataManager.missionlist.IsMissionExist(quest_id);
                MissionDigest miss = DataManager.missionlist.FindDigest(idx);
                if (miss != null)
                {
                    foreach (sTipsInfo wk in tipsList)
                    {
                        if (wk.mission)
                        {
                            is_final_selected = false;
                            disp_list.Add(wk);
                        }
                    }
                }
            }

            // Without a last played quest, battle_chapter stays 0 for the disp_block pass below.
            battle_chapter = DataManager.episode.getMainBlockNo( quest_id );
        }

        if( is_final_selected )
        {
            foreach( sTipsInfo wk in tipsList )
            {
                // A tip whose eneset lists the current battle id twice is added twice.
                foreach( int enemySet in wk.eneset )
                {
                    if( enemySet == DataManager.battle.id )
                    {
                        is_final_selected = false;
                        disp_list.Add( wk );
                    }
                }
            }
        }

        if( is_final_selected )
        {
            foreach( sTipsInfo wk in tipsList )
            {
                foreach( int townId in wk.town )
                {
                    if( townId == SeqMap._currentTownID )
                    {
                        is_final_selected = false;
                        disp_list.Add( wk );
                    }
                }
            }
        }

        if( is_final_selected )
        {
            foreach( sTipsInfo wk in tipsList )
            {
                foreach( int areaId in wk.area )
                {
                    if( areaId == SeqMap._currentAreaID )
                    {
                        is_final_selected = false;
                        disp_list.Add( wk );
                    }
                }
            }
        }

        // Chapter tips are added whatever the flag, so this pass never adds a tip that is already
        // listed. Tips without disp_block are skipped. With chapter 3, a tip with disp_block {1,
        // 3} is added unless it is already in the list.
        foreach( sTipsInfo wk in tipsList )
        {
            if (wk.disp_block == null || wk.disp_block.Length <= 0)
            {
                continue;
            }

            bool result_contains = false;
            foreach( int blockId in wk.disp_block )
            {
               if( blockId == battle_chapter )
               {
                  result_contains = true;
                  break;
               }
            }

          if (result_contains && (!disp_list.Contains(wk)))
          {
             disp_list.Add(wk);
          }
        }

        //  ローディングTips情報が無い場合は、元の情報を使用して表示する
        if ( disp_list.Count <= 0 )
        {
            // Integer Random.Range excludes the upper bound, so rnd runs from 0 to Length-1 of the
            // built-in table, even when tipsList came from DataManager.
            int rnd = Random.Range( 0, TipsText._data.Length );
            tipe_info = TipsText._data[rnd];
            return;
        }


        // With four collected entries rand is 0 to 3, and duplicates count as separate entries.
        int rand = Random.Range( 0, disp_list.Count );

        tipe_info = disp_list[rand];
	}
}
