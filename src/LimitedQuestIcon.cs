/*
 * Displays a quest's entry restriction on NGUI widgets. Each Set method activates one of five
 * child groups (total cost, rarity, job, character cost, home), hides the other four, and fills
 * that group's labels or sprites from questDigest.entry_limited.param. SetLimitStyleSprite
 * separately picks the comparison logo on _limitedCompare from the restriction's category and
 * compare value. Sprite names are built by appending a number to a fixed prefix, and the sprite is
 * then resized with MakePixelPerfect.
 */
using UnityEngine;

public class LimitedQuestIcon : MonoBehaviour
{
	//制限クエストの種類を表示するマーク
	public UISprite _limitedIconBase;
	//制限対象コストを表示するオブジェクト
	public GameObject _costRegulation;			//親オブジェクト
	public UILabel _costNum;					//本物
	public UILabel _costShadow;					//影
	//制限対象レアリティを表示するオブジェクト
	public GameObject _rareRegulation;			//親オブジェクト
	public UISprite _rare;						//本物
	//制限対象クラスを表示するオブジェクト
	public GameObject _jobRegulation;			//親オブジェクト
	public GameObject _jobCategory1;			//親オブジェクト
	public UISprite _jobCat1First;				//１種類
	public GameObject _jobCategory2;			//親オブジェクト
	public UISprite _jobCat2First;				//１種類目
	public UISprite _jobCat2Second;				//２種類目
	//制限内容のタイプ
	public UISprite _limitedCompare;

	//制限対象キャラクターを表示するオブジェクト
	public GameObject _nullLimitCharaCost;			//親オブジェクト
	public UILabel _limitCharaCostNum;					//本物
	public UILabel _limitCharaCostNumShadow;					//影
	//制限対象帰属を表示するオブジェクト
	public GameObject _nullLimitHome;			//親オブジェクト
	public UILabel[] _limitHome;			//本物
	public UILabel[] _limitHomeShadow;		//影

	/***********************************************/
	//総タウンコスト制限用表示メソッド
	/***********************************************/
	//制限有かつ、
	//表示タイプが総タウンコスト制限の場合に、
	//戦力制限名を表示するメソッド
	public void SetLimitedTotalCost( QuestDigest questDigest )
	{
		_costRegulation.SetActive( true );
		_rareRegulation.SetActive( false );
		_jobRegulation.SetActive( false );
		_nullLimitCharaCost.SetActive( false );
		_nullLimitHome.SetActive( false );

		// The same border value goes to both the label and its shadow label, so the two stay
		// identical.
		_costNum.text = questDigest.entry_limited.param.border.ToString();
		_costShadow.text = questDigest.entry_limited.param.border.ToString();
	}

	/***********************************************/
	//レアリティ制限用表示メソッド
	/***********************************************/
	//制限有かつ、
	//表示タイプがレアリティ制限の場合に、
	//戦力制限名を表示するメソッド
	public void SetLimitedRarity( QuestDigest questDigest )
	{
		_costRegulation.SetActive( false );
		_rareRegulation.SetActive( true );
		_jobRegulation.SetActive( false );
		_nullLimitCharaCost.SetActive( false );
		_nullLimitHome.SetActive( false );

		string spriteName = "com_Logo_rareLevel_0";
		// The number is appended after the trailing "0" of the prefix. For example, rarity 3 gives
		// "com_Logo_rareLevel_03".
		spriteName += questDigest.entry_limited.param.rarity.ToString();
		_rare.spriteName = spriteName;
		_rare.MakePixelPerfect();
	}

	/***********************************************/
	//クラス制限用表示メソッド
	/***********************************************/
	//制限有かつ、
	//表示タイプがクラス制限の場合に、
	//戦力制限名を表示するメソッド
	public void SetLimitedJob( QuestDigest questDigest )
	{
		_costRegulation.SetActive( false );
		_rareRegulation.SetActive( false );
		_jobRegulation.SetActive( true );
		_nullLimitCharaCost.SetActive( false );
		_nullLimitHome.SetActive( false );

		// Length 1 shows one job icon. Length 4 shows one icon for the job id in 0–4 that is
		// absent from the list. Length 2 shows both listed jobs, and length 3 shows the two absent
		// ids. Length 0 matches no branch. Lengths above 4 activate _jobCategory2 without changing
		// its sprites.
		if ( questDigest.entry_limited.param.enable_jobs.Length == 1 )
		{						
			//対象が1クラスの場合
			_jobCategory1.SetActive( true );
			_jobCategory2.SetActive( false );
			string spriteName = "com_JobIconBig_0";
			spriteName += questDigest.entry_limited.param.enable_jobs[0].ToString();
			_jobCat1First.spriteName = spriteName;
			_jobCat1First.MakePixelPerfect();
		}
		else if( questDigest.entry_limited.param.enable_jobs.Length == 4 )
		{
			//対象が4クラスの場合
			_jobCategory1.SetActive( true );
			_jobCategory2.SetActive( false );
			string spriteName = "com_JobIconBig_0";
			// Scans ids 0–4 for the first id not in enable_jobs. For example, {0,1,3,4} fails at
			// i=2, giving "com_JobIconBig_02". If every id 0–4 matches, the name stays the bare
			// prefix.
			for ( int i = 0; i < 5; ++i )
			{
				bool match = false;
				for ( int n = 0; n < questDigest.entry_limited.param.enable_jobs.Length; ++n )
				{
					if ( questDigest.entry_limited.param.enable_jobs[n] == i )
					{						
						match = true;
						// Setting n to Length ends the inner loop once a match is found.
						n = questDigest.entry_limited.param.enable_jobs.Length;
					}
				}
				if ( !match )
				{
					spriteName += i.ToString();
					break;
				}
			}
			_jobCat1First.spriteName = spriteName;
			_jobCat1First.MakePixelPerfect();
		}
		else if ( questDigest.entry_limited.param.enable_jobs.Length >= 2 )
		{
			//対象が２クラス以上の場合
			_jobCategory1.SetActive( false );
			_jobCategory2.SetActive( true );
			string spriteName = string.Empty;
			if ( questDigest.entry_limited.param.enable_jobs.Length == 2 )
			{
				for ( int i = 0; i < questDigest.entry_limited.param.enable_jobs.Length; ++i )
				{
					spriteName = "com_JobIconBig_0";
					spriteName += questDigest.entry_limited.param.enable_jobs[i].ToString();
					if ( i == 0 )
					{
						_jobCat2First.spriteName = spriteName;
						_jobCat2First.MakePixelPerfect();
					}
					else if ( i == 1 )
					{
						_jobCat2Second.spriteName = spriteName;
						_jobCat2Second.MakePixelPerfect();
					}
				}
			}		
			else if ( questDigest.entry_limited.param.enable_jobs.Length == 3 )
			{   //対象が3クラスの場合
				int num = 0;
				// Fills two icons with the first two ids in 0–4 missing from the list. num counts
				// icons filled so far. For example, {0,2,4} gives icons 01 and 03, and the loop
				// breaks after the second.
				for ( int i = 0; i < 5; ++i )
				{
					spriteName = "com_JobIconBig_0";
					bool match = false;
					for ( int n = 0; n < questDigest.entry_limited.param.enable_jobs.Length; ++n )
					{						
						if ( questDigest.entry_limited.param.enable_jobs[n] == i )
						{
							match = true;
							n = questDigest.entry_limited.param.enable_jobs.Length;
						}
					}

					if ( !match )
					{						
						spriteName += i.ToString();
						if ( num == 0 )
						{
							_jobCat2First.spriteName = spriteName;
							_jobCat2First.MakePixelPerfect();
							num++;
						}
						else if ( num == 1 )
						{
							_jobCat2Second.spriteName = spriteName;
							_jobCat2Second.MakePixelPerfect();
							break;
						}
					}
				}
			}
		}
	}//End SetLimitedJob

	/***********************************************/
	//特定キャラ制限用表示メソッド
	/***********************************************/
	//制限有かつ、
	//表示タイプが特定キャラ制限の場合に、
	//戦力制限名を表示するメソッド
	public void SetLimitedCharacterCost( QuestDigest questDigest )
	{
		_costRegulation.SetActive( false );
		_rareRegulation.SetActive( false );
		_jobRegulation.SetActive( false );
		_nullLimitCharaCost.SetActive( true );
		_nullLimitHome.SetActive( false );

		// Uses the same border field as SetLimitedTotalCost but writes to the character-cost label
		// pair.
		_limitCharaCostNum.text = questDigest.entry_limited.param.border.ToString();
		_limitCharaCostNumShadow.text = questDigest.entry_limited.param.border.ToString();
	}

	/***********************************************/
	//帰属制限用表示メソッド
	/***********************************************/
	//制限有かつ、
	//表示タイプが帰属制限の場合に、
	//戦力制限名を表示するメソッド
	public void SetLimitedHome( QuestDigest questDigest )
	{
		_costRegulation.SetActive( false );
		_rareRegulation.SetActive( false );
		_jobRegulation.SetActive( false );
		_nullLimitCharaCost.SetActive( false );
		_nullLimitHome.SetActive( true );

		//APIから取得するデータが0のものはcsvから取得しない
		if ( questDigest.entry_limited.param.home.Length == 1 ||
			 questDigest.entry_limited.param.home[1] == 0 )
		{
			string homeNameStr = string.Empty;
			// If the lookup returns null, the label is set to an empty string.
			HomeDesc desc = DataManager.home.find( questDigest.entry_limited.param.home[0] );
			if ( desc != null ) 
			{
				homeNameStr = desc.name;
			}
			_limitHome[1].text = homeNameStr;
			_limitHomeShadow[1].text = homeNameStr;

			//長い帰属名は折りたたむ
			Vector3 loPos = _limitHome[1].cachedTransform.localPosition;
			loPos.y = 15.0f;
			_limitHome[1].cachedTransform.localPosition = loPos;
			_limitHomeShadow[1].cachedTransform.localPosition = loPos;

			Vector3 scale = _limitHome[1].cachedTransform.localScale;
			scale.y = 50.0f;
			// The label is laid out at y scale 50, and its printed width is scale.y times the
			// font's unscaled text width. For example, a text width of 3.0 gives 150, which is
			// over 110, so scale.x becomes 50 × 110 / 150 ≈ 36.7. Within the limit, scale.x keeps
			// its current value.
			Vector2 size = _limitHome[1].font.CalculatePrintedSize( _limitHome[1].text, true, UIFont.SymbolStyle.None );
			float maxSizeX = scale.y * size.x;
			float maxLimitSizeX = 110.0f;
			if ( maxSizeX > maxLimitSizeX )
			{
				scale.x = scale.y * ( maxLimitSizeX / maxSizeX );	//折りたたみ
			}
			
			_limitHome[1].cachedTransform.localScale = scale;
			_limitHomeShadow[1].cachedTransform.localScale = scale;
			// Slot 0 is blanked because only slot 1 carries the single name.
			_limitHome[0].text = string.Empty;
			_limitHomeShadow[0].text = string.Empty;
		}
		else
		{ 
			// Reads home[i] for every label slot, so home needs at least _limitHome.Length
			// entries. Null label slots are skipped only for assignment; the lookup still happens.
			for ( int i = 0; i < _limitHome.Length; ++i )
			{
				string homeName = string.Empty;
				HomeDesc desc = DataManager.home.find( questDigest.entry_limited.param.home[i] );
				if ( desc != null ) 
				{
					homeName = desc.name;
				}

				if( _limitHome[i] != null ) 
				_limitHome[i].text = homeName;
				if( _limitHomeShadow[i] != null ) 
				_limitHomeShadow[i].text = homeName;
			}
		}
	}

	/***********************************************/
	//SetLimitStyleSprite(受注なのか帰属なのか制限付きなのかをセットする)
	/***********************************************/
	public void SetLimitStyleSprite( QuestDigest questDigest )
	{
		//制限あり
		//帰属の場合
		if ( questDigest.entry_limited.category == LimitBattleType.home )
		{
			string spriteName = "com_logo_shozoku";
			_limitedCompare.spriteName = spriteName;
			_limitedCompare.MakePixelPerfect();
		}
		//受注
		else
		{
			LimitBattleData temp = questDigest.entry_limited;
			// The order of these branches matters. An "only" compare outside category cost is
			// caught here first, so the next branch sees "under" with any category, or any
			// compare with category cost.
			if ( temp.param.compare == LimitParamType.only && temp.category != LimitBattleType.cost )
			{
				// Job restrictions with 3 or 4 enabled jobs are the cases where SetLimitedJob
				// shows the excluded jobs rather than the listed ones, and those get a different
				// logo.
				string spriteName = "com_Logo_Gentei_01";
				if ( temp.category == LimitBattleType.job )
				{
					if ( temp.param.enable_jobs.Length == 4 ||
						 temp.param.enable_jobs.Length == 3 )
					{						
						//クラス制限が可変数の場合。
						spriteName = "com_Logo_Fuka_01";
					}					
				}
				_limitedCompare.spriteName = spriteName;
				_limitedCompare.MakePixelPerfect();
			}
			else if ( temp.param.compare == LimitParamType.under || temp.category == LimitBattleType.cost )
			{
				string spriteName = "com_Logo_IkaGentei_01";
				_limitedCompare.spriteName = spriteName;
				_limitedCompare.MakePixelPerfect();
			}
			else if ( temp.param.compare == LimitParamType.over )
			{
				string spriteName = "com_logo_ijyougentei";
				_limitedCompare.spriteName = spriteName;
				_limitedCompare.MakePixelPerfect();
			}
			else
			{
				// Any other compare value clears the logo sprite.
				string spriteName = string.Empty;
				_limitedCompare.spriteName = spriteName;
				_limitedCompare.MakePixelPerfect();
			}
		}
	}
}
