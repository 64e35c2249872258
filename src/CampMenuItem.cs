/*
 * Holds one selectable entry of a scrollable scenario list. The Set* methods fill its label from
 * an episode, quest, cover or event record, pick the frame sprite from the menu state and record
 * an index and quest ID that the owning panel reads back. SetEffect spawns a one-off effect that
 * can delay a state change. While it runs, Update counts the delay down, applies the pending state
 * and sound, then destroys the effect once its animation stops. With no effect running, Update
 * turns the collider off whenever the item's world Y is outside the borders given to InitMenuItem.
 */
using UnityEngine;

public class CampMenuItem : MonoBehaviour
{
	public enum MenuState
	{
		Active,
		Current,
		Disable,
		Max
	};
	/// <summary>
	/// Indexed by (int)MenuState, so its order must match Active, Current, Disable; Max has no
	/// entry, and SetMenuState returns before indexing with it.
	/// </summary>
	public static readonly string[] _menuFrameName =
	{
	 "main_gui_sel_box_03",
	 "main_gui_sel_box_03a",
	 "main_gui_sel_box_03b",
	};
	
	public UISprite 	_btnSprite;
	public UILabel		_txtLabel;
	public UISprite		_activeBase;
	public GameObject	_nullDramaIcon;
	
	PanelScenarioBase	_parent;
	Transform			_myTrans;
	
	int				_myIndex;
	int				_questID;
	bool			_selected;
	
	GameObject			_effectObj;
	Animation			_effectAnim;
	bool				_isEffectPlaying;
	float				_delay;
	MenuState			_currentState;
	/// <summary>
	/// State to apply when a delayed effect's countdown ends; Max means nothing is pending.
	/// </summary>
	MenuState			_changeState;

	//	表示範囲外ならcolliderを切る
	float				_borderTop;
	float				_borderBtm;
	
	private void Awake()
	{
		_myTrans = this.transform;
		_activeBase.enabled = false;
		_myIndex = 0;
		_questID = 0;
		_selected = false;
		_effectObj = null;
		_effectAnim = null;
		_isEffectPlaying = false;
		_currentState = MenuState.Max;
		_changeState = MenuState.Max;
	}
	private void Update()
	{
		if( _isEffectPlaying )
		{
			if( _delay > 0.0f )
			{
				_delay -= Time.deltaTime;
				// Runs on the single frame the countdown crosses zero; later frames fall through
				// to the animation check below.
				if( _delay <=0.0f )
				{
					_effectObj.SetActive(true);
					SetMenuState( _changeState );
					
					if( _changeState == MenuState.Active )
					{
						if( DataManager.episode.isLastEpisode( _questID ) )
						{
							SoundManager.GetSePlayer().PlaySE("SE_QUEST_CLEAR_LAST");
						}
						else
						{
							SoundManager.GetSePlayer().PlaySE("SE_QUEST_CLEAR");
						}
					}

					_changeState = MenuState.Max;
				}
			}
			else if( _effectAnim.isPlaying==false )
			{
				_effectObj.SetActive(false);
				NGUITools.Destroy( _effectObj );
				_effectObj = null;
				_effectAnim = null;
				_isEffectPlaying = false;
			}
		}
		else
		{
			if( _myTrans.position.y > _borderTop || _myTrans.position.y < _borderBtm)
			{
				if( GetComponent<Collider>().enabled )
				{
					GetComponent<Collider>().enabled = false;
				}
			}
			else
			{
				if( GetComponent<Collider>().enabled == false )
				{
					GetComponent<Collider>().enabled = true;
				}
			}
		}
	}
	public void InitMenuItem( PanelScenarioBase parent, float borderTop, float borderBtm )
	{
		_parent = parent;
		_borderTop = borderTop;
		_borderBtm = borderBtm;
	}
	public void SetEpisode( int idx, EpisodeInfo info, MenuState state )
	{
		if( info == null )
		{
			return;
		}
		
		SetEpisode( idx, info.name, state );
	}
	public void SetEpisode( int idx, string menuName, MenuState state )
	{
		_myIndex = idx;
		// Turns literal backslash-n pairs in the stored name into real line breaks, so a name
		// holding A, backslash, n, B shows as two lines.
		string txt = menuName.Replace("\\n", "\n");
		
		_txtLabel.text = txt;
		AdjustTxtWidth();
		
		{
			SetMenuState( state );
		}
		SetDramaIcon( false );
		SetActiveBase( false );
	}
	public void SetQuest( int idx, int questID, MenuState state )
	{
		QuestDigest digest = DataManager.quest.findDigest( questID );
		if( digest == null )
		{
			gameObject.SetActive( false );
			DebugUtils.Assert( false, "QuestDigest == null!! quest_id = " + questID );
			return;
		}
		
		_myIndex = idx;
		
		_txtLabel.text = digest.name;
		AdjustTxtWidth();
		
		{
			SetMenuState( state );
		}
		if( state == MenuState.Active )
		{
			SetDramaIcon( true );
		}
		else
		{
			SetDramaIcon( false );
		}
		_questID = questID;
	}
	public void SetCoverResult( bool isOp, MenuState state )
	{
		// Index -1 with quest ID 0 for the opening or 1 for the ending set this entry apart from
		// items built by the index-based setters.
		_myIndex =-1;
		
		if( isOp )
		{
			_questID = 0;
			_txtLabel.text = "オープニング";
		}
		else
		{
			_questID = 1;
			_txtLabel.text = "エンディング";
		}
		
		AdjustTxtWidth();
		
		{
			SetMenuState( state );
		}
		if( state == MenuState.Active )
		{
			SetDramaIcon( true );
		}
		else
		{
			SetDramaIcon( false );
		}
	}
	public void SetEvent( int idx, BookData data, MenuState state )
	{
		_myIndex = idx;
		
		_txtLabel.text = data.title;
		AdjustTxtWidth();
		
		{
			SetMenuState( state );
		}
		SetDramaIcon( false );
		_questID = data.id;
	}
	public void SetMenuState( MenuState state )
	{
		if( state == MenuState.Max )
		{
			return;
		}
		_btnSprite.spriteName = _menuFrameName[(int)state];
		_currentState = state;
	}
	public void SetActiveBase( bool show )
	{
		_activeBase.enabled = show;
		_selected = show;
	}
	public void SetDramaIcon( bool show )
	{
		_nullDramaIcon.SetActive( show );
	}
	public int GetIndex()
	{
		return _myIndex;
	}
	public MenuState GetMenuState()
	{
		return _currentState;
	}
	public bool IsSelected()
	{
		return _selected;
	}
	public int GetQuestID()
	{
		return _questID;
	}
	
	public void SetEffect()
	{
		// Delay 0 with Max plays the effect at once and leaves the state unchanged, since
		// SetMenuState ignores Max.
		SetEffect( 0.0f, MenuState.Max );
	}
	
	public void SetEffect( float delay, MenuState changeState )
	{
		_effectObj = NGUITools.AddChild( this.gameObject, Resources.Load( "2D/Prefab/Scenario/Null_box_effect_02" ) as GameObject );
		
		Transform	effTrans = _effectObj.transform;
		Vector3		pos = effTrans.localPosition;
		pos.z = -2.0f;
		effTrans.localPosition = pos;
		
		Transform	eItrans = effTrans.FindChild("PostEff01");
		_effectAnim = eItrans.GetComponent<Animation>();
		
		// With a positive delay the effect stays hidden and the state change waits for Update;
		// otherwise the state, and for Active the clear sound, apply now.
		if( delay > 0.0f )
		{
			_effectObj.SetActive(false);
			_changeState = changeState;
		}
		else
		{
			SetMenuState( changeState );
			
			if( changeState == MenuState.Active )
			{
				if( DataManager.episode.isLastEpisode( _questID ) )
				{
					SoundManager.GetSePlayer().PlaySE("SE_QUEST_CLEAR_LAST");
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_QUEST_CLEAR");
				}
			}
			
			_changeState = MenuState.Max;
		}
		
		_isEffectPlaying = true;
		_delay = delay;
	}
	
	public bool IsEffectEnd()
	{
		return( _isEffectPlaying == false );
	}
	
	void Select()
	{
		_parent.SelectMenu( this.gameObject );
	}
	
	void AdjustTxtWidth()
	{
		string[] txtList = _txtLabel.processedText.Split( '\n' );
		string maxTxt = string.Empty;
		
		//	一番文字数の多い行を探す
		for( int i = 0; i < txtList.Length; ++i )
		{
			if( txtList[i].Length > maxTxt.Length )
			{
				maxTxt = txtList[i];
			}
		}
		
		Vector3 scale = _txtLabel.cachedTransform.localScale;
		//	文字数分の幅をもとめる＠印字時
		Vector2 txtSize = _txtLabel.font.CalculatePrintedSize( maxTxt, true, UIFont.SymbolStyle.None );
		// Width is the printed width in scaled units. Above 275, the X scale shrinks to fit:
		// scale.y 2 and printed width 200 give 400, so scale.x becomes 2 × 275 / 400 = 1.375.
		// Otherwise X matches Y.
		float width = scale.y * txtSize.x;
		
		//	もとめた幅をもとに正しい文字横幅を算出
		if( width > 275.0f ) 
		{
			scale.x = scale.y * (275.0f / width );
		}
		else
		{
			scale.x = scale.y;
		}
		
		_txtLabel.cachedTransform.localScale = scale;
	}
}
