/*
 * Holds one entry of a scenario menu list. SetMenuState combines the menu state with a
 * ButtonActiveState to decide whether the button offset is enabled and whether Select forwards
 * taps to the parent panel. The SetEpisode and SetQuest overloads fill the label and record the
 * index and quest ID, which IsDramaPlayable checks together with the drama icon. SetEffect and
 * Update run a delayed effect cycle and toggle the collider off screen, and state changes made
 * there use ActiveOnly.
 */
using UnityEngine;

public class MainMenuItem : MonoBehaviour
{
	public enum MenuState
	{
		Active,
		Current,
		Disable,
		Max
	};
	public enum ButtonActiveState
	{
		ActiveOnly,
		ActiveAndCurrent,
		All,
		Max
	};
	/// <summary>
	/// Indexed by (int)MenuState, so the order must stay Active, Current, Disable.
	/// </summary>
	public static readonly string[] _menuFrameName =
	{
	 "main_gui_sel_box_01a",
	 "main_gui_sel_box_01c",
	 "main_gui_sel_box_01b",
	};
	
	public UISprite 	_btnSprite;
	public UILabel		_txtLabel;
	public GameObject	_activeBase;
	public GameObject	_nullDramaIcon;
	
	UIButtonOffset		_btnOffset;
	
	PanelScenarioBase	_parent;
	Transform			_myTrans;
	
	int					_myIndex;
	int					_questID;
	/// <summary>
	/// Set by SetMenuState and checked by Select; it is true from Awake until a state is applied.
	/// </summary>
	bool				_isActive;
	bool				_selected;
	
	GameObject			_effectObj;
	Animation			_effectAnim;
	bool				_isEffectPlaying;
	float				_delay;
	MenuState			_currentState;
	MenuState			_changeState;
	
	//	表示範囲外ならcolliderを切る
	float				_borderTop;
	float				_borderBtm;

	void Awake()
	{
		_myTrans = this.transform;
		_btnOffset = gameObject.GetComponent<UIButtonOffset>();
		_activeBase.SetActive( false );
		_myIndex = 0;
		_questID = 0;
		_isActive = true;
		_selected = false;
		_effectObj = null;
		_isEffectPlaying = false;
		_currentState = MenuState.Max;
		_changeState = MenuState.Max;
	}
	
	void Update()
	{
		if( _isEffectPlaying )
		{
			if( _delay > 0.0f )
			{
				_delay -= Time.deltaTime;
				if( _delay <=0.0f )
				{
					_effectObj.SetActive(true);
					SetMenuState( _changeState, ButtonActiveState.ActiveOnly );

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
				GameObject.Destroy( _effectObj );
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
		// -1 keeps IsDramaPlayable false for these entries, since it needs an ID above zero.
		_questID =-1;
		SetEpisode( idx, info.name, state );
	}
	public void SetEpisode( int idx, BookData data, MenuState state )
	{
		if( data == null )
		{
			return;
		}
		_questID = data.id;
		SetEpisode( idx, data.title, state );
	}
	public void SetEpisode( int idx, string menuName, MenuState state )
	{
		_myIndex = idx;		
		// Literal backslash-n pairs become real line breaks before the part markers are stripped.
		string txt = menuName.Replace("\\n", "\n");
		
		//	第○部が存在する場合は削る
		txt = txt.Replace("第１部", string.Empty ); 
		txt = txt.Replace("第２部", string.Empty );  
		
		_txtLabel.text = txt;
		AdjustTxtWidth();
		
		{
			SetMenuState( state, ButtonActiveState.ActiveAndCurrent );
		}
		SetDramaIcon( false );
	}
	public void SetQuest( int idx, int questID, MenuState state )
	{
		SetQuest( idx, questID, state, ButtonActiveState.ActiveOnly, true );
	}
	public void SetQuest( int idx, int questID, MenuState state, ButtonActiveState buttonState, bool addStoryNo )
	{
		QuestDigest digest = DataManager.quest.findDigest( questID );
		if( digest == null )
		{
			gameObject.SetActive( false );
			DebugUtils.Assert( false, "QuestDigest == null!! quest_id = " + questID );
			return;
		}
		
		_myIndex = idx;
		
		string str = digest.name.Replace("\\n", "\n");
		// The story-number heading uses idx + 1, so index 0 shows number 1. A disabled item shows
		// only the heading, and any other state adds the quest name on a second line.
		if( addStoryNo )
		{
			if( state == MenuState.Disable )
			{
			//	未解放の場合サブタイトルは表示しない
				_txtLabel.text = "第" + (idx + 1) + "話";
			}
			else
			{
				_txtLabel.text = "第" + (idx + 1) + "話\n" + str ;
			}
		}
		else
		{
			_txtLabel.text = str;
		}
		AdjustTxtWidth();
		
		{
			SetMenuState( state, buttonState );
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
	
	/* メニューステータスの設定
	 * 
	 */
	public void SetMenuState( MenuState state, ButtonActiveState buttonState )
	{
		if( state == MenuState.Max )
		{
			return;
		}
		
		// Active always leaves the button usable, Current is usable unless buttonState is
		// ActiveOnly, and Disable only with All. For example, Current with ActiveAndCurrent stays
		// usable, while Disable with ActiveAndCurrent does not.
		bool isActive = true;
		switch( state )
		{
		case MenuState.Active:
			break;
		case MenuState.Current:
			if( buttonState == ButtonActiveState.ActiveOnly)
			{
				isActive = false;
			}
			break;
		case MenuState.Disable:
			if( buttonState != ButtonActiveState.All )
			{
				isActive = false;
			}
			break;
		}
		
		// The offset component and _isActive switch together, so an inactive item neither reacts
		// through the offset nor reaches the parent in Select.
		_btnOffset.enabled = isActive;
		_isActive = isActive;
		_btnSprite.spriteName = _menuFrameName[(int)state];
		_currentState = state;
	}
	public MenuState GetMenuState()
	{
		return _currentState;
	}
	public void SetActiveBase( bool show )
	{
		_activeBase.SetActive( show );
		_selected = show;
	}
	public bool IsSelected()
	{
		return _selected;
	}
	
	//	タイトルのみを更新する場合
	public void SetTitle( string title )
	{
		string txt = title.Replace("\\n", "\n");
		_txtLabel.text = txt;
		AdjustTxtWidth();
	}

	public void SetDramaIcon( bool show )
	{
		_nullDramaIcon.SetActive( show );
	}
	public int GetIndex()
	{
		return _myIndex;
	}
	public int GetQuestID()
	{
		return _questID;
	}
	
	public MenuState GetCurrentMenuState()
	{
		return _currentState;
	}
	
	public void SetEffect()
	{
		SetEffect( 0.0f, MenuState.Max );
	}
	
	public void SetEffect( float delay, MenuState changeState )
	{
		// Loads the effect prefab, parents it to this item and sets its local Z to -2. The
		// PostEff01 child's Animation is what Update polls to know when the effect is over.
		_effectObj = NGUITools.AddChild( this.gameObject, Resources.Load( "2D/Prefab/Scenario/Null_box_effect_01" ) as GameObject );
		
		Transform	effTrans = _effectObj.transform;
		Vector3		pos = effTrans.localPosition;
		pos.z = -2.0f;
		effTrans.localPosition = pos;
		
		Transform	eItrans = effTrans.FindChild("PostEff01");
		_effectAnim = eItrans.GetComponent<Animation>();
		
		// A positive delay hides the effect and defers the state change to Update. Otherwise the
		// change applies now with ActiveOnly, and Active plays the last-episode or the regular
		// clear sound.
		if( delay > 0.0f )
		{
			_effectObj.SetActive(false);
			_changeState = changeState;
		}
		else
		{
			SetMenuState( changeState, ButtonActiveState.ActiveOnly );
			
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

	// ドラマ再生可能かどうか
	public bool IsDramaPlayable()
	{
		// Needs both a positive quest ID and a visible drama icon. SetQuest shows the icon only
		// for Active, and SetEpisode hides it.
		return _questID > 0 && _nullDramaIcon.activeSelf;
	}
	
	void Select()
	{
		if( _isActive == false )
		{
			return;
		}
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
		// Fits the widest line the same way with a 270 cap: scale.y 1 and printed width 540 give
		// scale.x = 270 / 540 = 0.5.
		float width = scale.y * txtSize.x;
		
		//	もとめた幅をもとに正しい文字横幅を算出
		if( width > 270.0f )
		{
			scale.x = scale.y * (270.0f / width );
		}
		else
		{
			scale.x = scale.y;
		}
		
		_txtLabel.cachedTransform.localScale = scale;
	}
}
