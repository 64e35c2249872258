/*
 * Drives one map marker for a conquest base. InitConquestItem stores the parent object, the base
 * data and the home flag, then paints the state label, the town name, the icon set and the
 * effects. Every frame, Update looks the base up again by base_id in DataManager.conquest and
 * repaints it through UpdateConquestItem, so the marker follows data changes. The smash (defeat)
 * animation is a small state machine: setSmashedEffect hides the icons, and UpdateConquestItem
 * counts time, fades the particles, plays the clear sound and shows the icons again. Execute
 * reports a touch to the parent with SendMessage.
 */
using UnityEngine;

/// <summary>
/// Expects a BoxCollider on the same GameObject. InitConquestItem caches it, and setButtonEnable
/// and getBaseID dereference cached fields, so InitConquestItem must run before either of them.
/// </summary>
public class ConquestListItem : MonoBehaviour {
	// 背景スプライト
	public UISprite _baseSprite;
	public UILabel _txtState;
	public UISprite _baloon;
	public UISlicedSprite _baseState;
	// ヌルホーム用ラベル
	public GameObject _nullHomeLabel;
	// 各スプライトのアニメーション格納用TweenPosition
	public TweenPosition	_appearAnimPos;
	// 各スプライトのアニメーション格納用TweenScale
	public TweenScale		_appearEnemyAnimScale;
	public TweenScale		_appearBossAnimScale;
	public TweenScale		_appearRareAnimScale;
	/// <summary>
	/// Update does nothing while this is null, so the marker stays idle until InitConquestItem
	/// assigns it.
	/// </summary>
	public ConquestParam _conquestInfo;

	// アイコン関係
	//--------------
	public GameObject		_iconRoot;				// アイコンルート
	public GameObject		_BossIcon;				// ボスアイコンのルートオブジェクト
	public GameObject		_EnemyIcon;				// 雑魚敵アイコンのルートオブジェクト
	public GameObject		_RareEnemyIcon;			// レア敵アイコンのルートオブジェクト
	public GameObject		_FlagIcon;				// フラッグアイコンのルートオブジェクト
	// ボスアイコン関係
	public UISlicedSprite	_BossBody;				// ボスアイコンの体のスプライト
	public UISlicedSprite	_BossHead;				// ボスアイコンの頭のスプライト
	// レア敵アイコン関係
	public UISlicedSprite	_RareBody;				// レア敵アイコンの体のスプライト
	public UISlicedSprite	_RareEffect01;			// レア敵アイコンのエフェクト1のスプライト
	public UISlicedSprite	_RareEffect02;			// レア敵アイコンのエフェクト2のスプライト
	// その他のアイコン関係
	public UISlicedSprite	_Zako00;				// 雑魚敵アイコンのスプライト00
	public UISlicedSprite	_Zako01;				// 雑魚敵アイコンのスプライト01
	public UISlicedSprite	_Zako02;				// 雑魚敵アイコンのスプライト02
	public UISlicedSprite	_Flag;					// フラッグアイコンのスプライト

	public UILabel _txtField;
	public UILabel _txtFieldShadow;				// 陣名の影


	public UISlicedSprite	_namePlate;				// 陣名背景プレートのスプライト

	public GameObject		_battleEffectRoot;
	public ParticleSystem	_battleEffect;
	public ParticleSystem	_battleEffectHit;		// 英傑の時に出るヒットエフェクト
	public Material			effectSmoke;
	/// <summary>
	/// Turned on by FinishFadeIn and set either way by setBattleEffect. It gates the night effect
	/// and the daytime battle effect for status 2 and 3.
	/// </summary>
	private bool			isDispEffect;

	public GameObject		_nightEffect;
	private GameObject		_parentObj;
	private MapTextureManager	_texManager;
	private string			_iconTexName;
	private bool			_setIcon;
	private bool			_isHome;
	private BoxCollider		_coli;

	private readonly string _homeIcon =		"conq_icon_camp";
	private readonly string _idlePlate =		"conq_box01c";
	private readonly string _enemyPlate =		"conq_box01c";

	private readonly Color	_colorBlue =	new Color(0.314f, 0.176f, 1.0f, 1.0f);
	private readonly Color	_colorRed =		new Color(1.0f, 0.098f, 0.784f, 1.0f);

	private readonly Color	_txtColOutline = new Color(0.047f, 0.0f, 0.54f, 1.0f);
	private readonly Color	_txtCol =		new Color(0.85f, 0.86f, 0.95f, 1.0f);

	// 敵を撃破した際のエフェクト用変数
	private bool		_isSmashEffect;					// 撃破エフェクトがかかっているかどうか
	private bool		_endSmashEffect;				// 撃破エフェクトが終わったかどうか
	private bool		_isSmashSE;						// SEを撃破演出中に１度だけ流すためのフラグ
	/// <summary>
	/// Compared against the counter after integer truncation, so the smash ends only once the
	/// counter reaches 2.0 seconds. At 1.98 the cast gives 1, which is not greater than 1; at 2.01
	/// it gives 2.
	/// </summary>
	private readonly int _smashedTime = 1;				// 撃破演出の長さ
	private float		_smashEffectCounter;			// 撃破演出時間
	/// <summary>
	/// Once the erase counter passes this value, the hit particles stop, the icons are shown and
	/// the counter restarts at zero.
	/// </summary>
	private readonly float _eraceTime = 0.09f;			// アイコン登場までの時間
	/// <summary>
	/// Only the daytime path of UpdateConquestItem checks this value.
	/// </summary>
	private readonly float _smashedSETime = 0.5f;		// 撃破SEを再生する間

	private float		_eraseEffectCounter;			// アイコン表示にかかるカウント

	private bool		_isStartAppear;					// 出現アニメーションが開始されているかどうか


	/// <summary>
	/// The two float counters are not touched here and start at their default of zero.
	/// </summary>
	void Awake() {
		isDispEffect = false;
		_setIcon = false;
		_isHome = false;
		_isSmashEffect = false;
		_endSmashEffect = false;
		_isStartAppear = false;
		_isSmashSE = false;
	}

	// 更新
	void Update() {

		if( _conquestInfo != null ) {
			// A fresh lookup every frame. A base found in the data always goes through
			// UpdateConquestItem, which returns at once for the home marker.
			ConquestParam tempParam = DataManager.conquest.findConquestParam( _conquestInfo.base_id );
			if( tempParam != null ) {
				UpdateConquestItem( tempParam );
			} else if(_isHome == true)
			{
				// Counts enabled party forms by index, from 0 up to forms.Length minus one,
				// through GetPartyForm.
				int countEnd = 0;
				for( int i = 0; i < DataManager.conquest.forms.Length; i++ ) {
					if(DataManager.conquest.GetPartyForm(i).isEnable == true)
					{
						countEnd++;
					}
				}

				// The balloon and state text show only when no form is enabled. With one or more
				// enabled forms they are hidden.
				if(countEnd == 0)
				{
					_txtState.cachedGameObject.SetActive(true);
					_baloon.cachedGameObject.SetActive(true);
				}
				else
				{
					_txtState.cachedGameObject.SetActive(false);
					_baloon.cachedGameObject.SetActive(false);
				}
			}
		}

	}

	/// <summary>
	/// アイテム情報の初期化
	/// </summary>
	/// <param name="info">ConquestParam</param>
	/// <param name="isHome">是が非か</param>
	public void InitConquestItem( MapTextureManager mapTexManager, GameObject parent, ConquestParam info, bool isHome ) {
		_texManager = mapTexManager;
		_parentObj = parent;
		_conquestInfo = info;
		_isHome = isHome;
		_coli = gameObject.GetComponent<BoxCollider>();
		_iconTexName = string.Empty;
		
		if( _iconTexName.Length <= 0 ) {
			_setIcon = false;
		} else {
			_setIcon = true;
		}
		// 確定演出再生をスキップした場合
		if( _conquestInfo.turn_end == false && DataManager.conquest.isDusk() == false ) {
			if( _conquestInfo.status == 3 ) {
			} else if( _conquestInfo.status == 2 ) {
				_conquestInfo.status = 5;
			} else if( _conquestInfo.status == 4 ) {
			}
		}
		
		// The home marker only gets its label and base sprite here. State text, town name and
		// icons are not set for it.
		if( isHome == true ) {
			_nullHomeLabel.SetActive(true);
			_baseSprite.spriteName = _homeIcon;
			
		} else {
			_nullHomeLabel.SetActive(false);
			_baseState.cachedGameObject.SetActive(true);
			
			string tempStr = string.Empty;
			Color	col =		new Color(1.0f,1.0f,1.0f,0.0f);
			Color	stateCol =	new Color(0.8f,0.0f,0.0f);
			// The alpha values are copied from the current widgets, so the switch changes only RGB
			// and each widget keeps its present transparency.
			col.a =				_txtState.color.a;
			stateCol.a =		_baseState.color.a;
			// Statuses 0, 5 and 6 keep the red plate with white text. Status 1 gets a blue plate.
			// Statuses 2, 3 and 4 get grey (0.7 text on a 0.3 plate). Any other value leaves the
			// text empty and the default colors.
			switch( _conquestInfo.status ) {
			case 0:
				tempStr = "戦闘可能！";
				break;
			case 1:
				tempStr = "攻略完了！";
				col.r = 1.0f;
				col.g = 1.0f;
				col.b = 1.0f;
				stateCol.r = 0.1f;
				stateCol.g = 0.4f;
				stateCol.b = 1.0f;
				break;
			case 2:
				// For status 2 the text depends on dusk. Because of the rewrite above, status 2
				// still appears here when it is dusk or the turn has ended.
				if ( DataManager.conquest.isDusk() ) {
					tempStr = "休戦中";
				} else {
					tempStr = "ターン終了";
				}
				
				col.r = 0.7f;
				col.g = 0.7f;
				col.b = 0.7f;
				stateCol.r = 0.3f;
				stateCol.g = 0.3f;
				stateCol.b = 0.3f;
				break;
			case 5:
				tempStr = "戦闘再開！";
				break;
			case 4:
				tempStr = "出現確定！";
				col.r = 0.7f;
				col.g = 0.7f;
				col.b = 0.7f;
				stateCol.r = 0.3f;
				stateCol.g = 0.3f;
				stateCol.b = 0.3f;
				break;
			case 6:	// 戦闘再開演出用
				tempStr = "戦闘再開！";
				break;
			case 3:
				tempStr = "休戦中";
				col.r = 0.7f;
				col.g = 0.7f;
				col.b = 0.7f;
				stateCol.r = 0.3f;
				stateCol.g = 0.3f;
				stateCol.b = 0.3f;
				break;
			}
			_txtState.text =	tempStr;
			_txtState.color =	col;
			_baseState.color =	stateCol;
			
			_txtField.text =		_conquestInfo.town_name;
			_txtFieldShadow.text =	_conquestInfo.town_name;
			
			// 陣地の表示処理
			//-----------------
			if( (_BossIcon != null) && (_EnemyIcon != null)&& (_FlagIcon != null)&& (_RareEnemyIcon != null) ){
				
				//　占領後の状態の場合
				if( _conquestInfo.status == 1 ){
					_BossIcon.SetActive(false);					// ボスの表示を切る
					_EnemyIcon.SetActive(false);				// 雑魚敵の表示を切る
					_FlagIcon.SetActive(true);					// フラグの表示を付ける
					_RareEnemyIcon.SetActive(false);			// レア敵の表示を切る
					
					_namePlate.spriteName = _idlePlate;			// 名前プレートを"武将のいる陣地"外側のものへ変更
					
					// 夜の場合、フラグのspiriteを暗くする
					if( DataManager.conquest.isDusk() ){
						col = new Color(0.5f,0.5f,0.5f,0.0f);
						_Flag.color =		col;
						_namePlate.color =	col;
						_txtField.color =	col;
					
					// そうでなければ白くしておく
					} else {
						col = new Color(1.0f,1.0f,1.0f,0.0f);
						_Flag.color =		col;
						_namePlate.color =	col;
						_txtField.color =	col;
					}
				}
				
				// 武将のいる陣地なら
				else if( _conquestInfo.formidable_flag ){
					_BossIcon.SetActive(true);					// ボスの表示を付ける
					_EnemyIcon.SetActive(false);				// 雑魚敵の表示を切る
					_FlagIcon.SetActive(false);					// フラグの表示を切る
					_RareEnemyIcon.SetActive(false);			// レア敵の表示を切る
					
					_namePlate.spriteName = _enemyPlate;		// 名前プレートを"武将のいる陣地"用のものへ変更
					
					// ターンエンドをしているか、夜になっていた場合
					if( _conquestInfo.turn_end || DataManager.conquest.isDusk()  ){
						
						// boss用(色を暗く)
						col = new Color(0.5f, 0.5f, 0.5f,0.0f);
						_BossBody.color =	col;
						_BossHead.color =	col;
						_namePlate.color =	col;
						_txtField.color =	col;
						
					} else {
						
						col = new Color(1.0f,1.0f,1.0f,0.0f);
						_BossBody.color =	col;
						_BossHead.color =	col;
						_namePlate.color =	col;
						_txtField.color =	col;
					}
				} 
				
				// レア敵が出る陣地なら
				else if( _conquestInfo.rare ){
					_BossIcon.SetActive(false);					// ボスの表示を切る
					_EnemyIcon.SetActive(false);				// 雑魚敵の表示を切る
					_FlagIcon.SetActive(false);					// フラグの表示を切る
					_RareEnemyIcon.SetActive(true);				// レア敵の表示を付ける
					
					_namePlate.spriteName = _enemyPlate;		// 名前プレートを"武将のいる陣地"用のものへ変更
					
					// ターンエンドをしているか、夜になっていた場合
					if( _conquestInfo.turn_end || DataManager.conquest.isDusk() ){
						
						col = new Color(0.5f, 0.5f, 0.5f, 0.0f);
						_RareBody.color =		col;
						_RareEffect01.color =	col;
						_RareEffect02.color =	col;
						_txtField.color =		col;
						
					} else {
						
						col = new Color(1.0f, 1.0f, 1.0f, 0.0f);
						_RareBody.color =		col;
						_RareEffect01.color =	col;
						_RareEffect02.color =	col;
						_txtField.color =		col;
					}
				} 
				// それ以外なら
				else {
					_BossIcon.SetActive(false);					// ボスの表示を切る
					_EnemyIcon.SetActive(true);					// 雑魚敵の表示を付ける
					_FlagIcon.SetActive(false);					// フラグの表示を切る
					_RareEnemyIcon.SetActive(false);			// レア敵の表示を切る
					
					_namePlate.spriteName = _enemyPlate;		// 名前プレートを"武将のいる陣地"用のものへ変更
					
					// ターンエンドをしているか、夜になっていた場合
					if( _conquestInfo.turn_end || DataManager.conquest.isDusk() ){
						col =	new Color(0.5f,0.5f,0.5f,0.0f);
						_Zako00.color =		col;
						_Zako01.color =		col;
						_Zako02.color =		col;
						_namePlate.color =	col;
						_txtField.color =	col;
					} else {
						
						col =	new Color(1.0f, 1.0f, 1.0f,0.0f);
						_Zako00.color =		col;
						_Zako01.color =		col;
						_Zako02.color =		col;
						_namePlate.color =	col;
						_txtField.color =	col;
					}
				}
				
				// 新たに調整を重ねたエフェクトが出るように
				
				// 夜だったら
				if( DataManager.conquest.isDusk() ){
					if(_isSmashEffect) _battleEffectRoot.SetActive(true);
					else _battleEffectRoot.SetActive(false);

					// 表示していい状態で表示状態に切り替わったら
					if( _conquestInfo.status != 1 && isDispEffect ){
						_nightEffect.SetActive(true);
					}
					// それ以外なら表示しない
					else{
						_nightEffect.SetActive(false);
					}

				}
				// 夜じゃないなら
				else{
					// 陣地の状態が「戦闘可能」か「開始前」のものだったら
					if( _conquestInfo.status != 2 && _conquestInfo.status != 3 ){
						if(_isSmashEffect) _battleEffectRoot.SetActive(true);
						else _battleEffectRoot.SetActive(false);
						_nightEffect.SetActive(false);
					}
					else{
						// 表示していい状態で表示状態に切り替わったら
						if( isDispEffect ){
							_battleEffectRoot.SetActive(true);
							_nightEffect.SetActive(false);
						}
						// それ以外なら表示しない
						else{
							_battleEffectRoot.SetActive(false);
							_nightEffect.SetActive(false);
						}
					}
				}
			}
		}

	}
	
	// マップアイテムの値情報の更新
	public void UpdateConquestItem( ConquestParam info ) {
		
		// ヌルホームだったら終了
		if( _isHome == true ) {
			return;
		}
		// Replaces the stored data and applies the same status 2 to 5 rewrite as InitConquestItem,
		// on every call.
		_conquestInfo = info;
		_iconTexName = string.Empty;
		// 確定演出再生をスキップした場合
		if( _conquestInfo.turn_end == false && DataManager.conquest.isDusk() == false ) {
			if( _conquestInfo.status == 3 ) {
			} else if( _conquestInfo.status == 2 ) {
				_conquestInfo.status = 5;
			} else if( _conquestInfo.status == 4 ) {
			}
		}

		string tempStr = string.Empty;
		Color col = new Color(1.0f,1.0f,1.0f);
		Color	stateCol = new Color(0.8f,0.0f,0.0f);
		col.a = _txtState.color.a;
		stateCol.a = _baseState.color.a;
		switch( _conquestInfo.status ) {
		case 0:
			tempStr = "戦闘可能！";
			break;
		case 1:
			tempStr = "攻略完了！";
			col.r = 1.0f;
			col.g = 1.0f;
			col.b = 1.0f;
			stateCol.r = 0.1f;
			stateCol.g = 0.4f;
			stateCol.b = 1.0f;
			break;
		case 2:
			if ( DataManager.conquest.isDusk() ) {
				tempStr = "休戦中";
			} else {
				tempStr = "ターン終了";
			}
			
			col.r = 0.7f;
			col.g = 0.7f;
			col.b = 0.7f;
			stateCol.r = 0.3f;
			stateCol.g = 0.3f;
			stateCol.b = 0.3f;
			break;
		case 5:
			tempStr = "戦闘再開！";
			break;
		case 4:
			tempStr = "出現確定！";
			col.r = 0.7f;
			col.g = 0.7f;
			col.b = 0.7f;
			stateCol.r = 0.3f;
			stateCol.g = 0.3f;
			stateCol.b = 0.3f;
			break;
		case 6:	// 戦闘再開演出用
			tempStr = "戦闘再開！";
			break;
		case 3:
			tempStr = "休戦中";
			col.r = 0.7f;
			col.g = 0.7f;
			col.b = 0.7f;
			stateCol.r = 0.3f;
			stateCol.g = 0.3f;
			stateCol.b = 0.3f;
			break;
		}
		_txtState.text = tempStr;
		_txtState.color	= col;
		_baseState.color = stateCol;

		_txtField.text = _conquestInfo.town_name;
		_txtFieldShadow.text = _conquestInfo.town_name;

		// 陣地の表示処理
		//-----------------
		if( (_BossIcon != null) && (_EnemyIcon != null) && (_FlagIcon != null) && (_RareEnemyIcon != null) ){
			
			//　占領後の状態の場合
			if( _conquestInfo.status == 1 ){
				_BossIcon.SetActive(false);	// ボスの表示を切る
				_EnemyIcon.SetActive(false);// 雑魚敵の表示を切る
				_FlagIcon.SetActive(true);// フラグの表示を付ける
				_RareEnemyIcon.SetActive(false);// レア敵の表示を切る

				_namePlate.spriteName = _idlePlate;// 名前プレートを"武将のいる陣地"外側のものへ変更

				// 夜の場合、フラグのspiriteを暗くする
				if( DataManager.conquest.isDusk() ){
					// The alpha is taken from the current flag color, so alpha tweens keep running
					// while RGB changes. For example, a flag at alpha 0.4 at dusk becomes (0.5,
					// 0.5, 0.5, 0.4), and the plate and name get the same alpha.
					Color tmp = new Color(0.5f, 0.5f, 0.5f);

					tmp.a = _Flag.color.a;
					_Flag.color = tmp;

					_namePlate.color = tmp;

					_txtField.color = tmp;

				} else {
					Color tmp = new Color(1.0f, 1.0f, 1.0f);

					tmp.a = _Flag.color.a;

					_Flag.color = tmp;

					_namePlate.color = tmp;

					_txtField.color = tmp;
				}
			}

			// 武将のいる陣地なら
			else if( _conquestInfo.formidable_flag ){
				_BossIcon.SetActive(true);	// ボスの表示を付ける
				_EnemyIcon.SetActive(false);// 雑魚敵の表示を切る
				_FlagIcon.SetActive(false);// フラグの表示を切る
				_RareEnemyIcon.SetActive(false);// レア敵の表示を切る
				
				_namePlate.spriteName = _enemyPlate;// 名前プレートを"武将のいる陣地"用のものへ変更

				// ターンエンドをしているか、夜になっていた場合
				if( _conquestInfo.turn_end || DataManager.conquest.isDusk()  ){

					// boss用(色を暗く)
					Color tmp = new Color(0.5f, 0.5f, 0.5f);

					// The boss branch takes its alpha from the body sprite.
					tmp.a = _BossBody.color.a;
					_BossBody.color = tmp;

					_BossHead.color = tmp;
			
					_namePlate.color = tmp;

					_txtField.color = tmp;

				} else {
					
					Color tmp = new Color(1.0f, 1.0f, 1.0f);

					tmp.a = _BossBody.color.a;
					_BossBody.color = tmp;

					_BossHead.color = tmp;
			
					_namePlate.color = tmp;

					_txtField.color = tmp;
				}
			} 

			// レア敵が出る陣地なら
			else if( _conquestInfo.rare ){
				_BossIcon.SetActive(false);// ボスの表示を切る
				_EnemyIcon.SetActive(false);// 雑魚敵の表示を切る
				_FlagIcon.SetActive(false);// フラグの表示を切る
				_RareEnemyIcon.SetActive(true);// レア敵の表示を付ける
				
				_namePlate.spriteName = _enemyPlate;// 名前プレートを"武将のいる陣地"用のものへ変更

				// ターンエンドをしているか、夜になっていた場合
				if( _conquestInfo.turn_end || DataManager.conquest.isDusk() ){

					// rare用(色を暗く)
					Color tmp = new Color(0.5f, 0.5f, 0.5f);

					// The rare branch takes its alpha from the first effect sprite and copies it
					// to the body, the other effect, the plate and the name.
					tmp.a = _RareEffect01.color.a;
					_RareBody.color = tmp;

					_RareEffect01.color = tmp;
	
					_RareEffect02.color = tmp;

					_namePlate.color = tmp;
					
					_txtField.color = tmp;

				} else {
					
					Color tmp = new Color(1.0f, 1.0f, 1.0f);

					tmp.a = _RareEffect01.color.a;
					_RareBody.color = tmp;

					_RareEffect01.color = tmp;
	
					_RareEffect02.color = tmp;

					_namePlate.color = tmp;

					_txtField.color = tmp;
				}
			} 
			// それ以外なら
			else{
				_BossIcon.SetActive(false);// ボスの表示を切る
				_EnemyIcon.SetActive(true);// 雑魚敵の表示を付ける
				_FlagIcon.SetActive(false);// フラグの表示を切る
				_RareEnemyIcon.SetActive(false);// レア敵の表示を切る
				
				_namePlate.spriteName = _enemyPlate;// 名前プレートを"武将のいる陣地"用のものへ変更

				// ターンエンドをしているか、夜になっていた場合
				if( _conquestInfo.turn_end || DataManager.conquest.isDusk() ){
					Color tmp = new Color(0.5f, 0.5f, 0.5f);

					// The ordinary enemy branch takes its alpha from the first small enemy sprite.
					tmp.a = _Zako00.color.a;
					_Zako00.color = tmp;
	
					_Zako01.color = tmp;
	
					_Zako02.color = tmp;

					_namePlate.color = tmp;
					
					_txtField.color = tmp;
				} else {
					
					Color tmp = new Color(1.0f, 1.0f, 1.0f);

					tmp.a = _Zako00.color.a;
					_Zako00.color = tmp;
	
					_Zako01.color = tmp;
	
					_Zako02.color = tmp;

					_namePlate.color = tmp;

					_txtField.color = tmp;
				}
			}
			
			// 新たに調整を重ねたエフェクトが出るように
			
			// 夜だったら
			if( DataManager.conquest.isDusk() ){

				// The smash runs only for a conquered base (status 1) that has a smash raised and
				// not yet finished. Each call checks both counters before advancing them by
				// Time.deltaTime, so the first call compares zero. Because Update calls this
				// method every frame, the counters measure real time.
				if( _conquestInfo.status == 1 && _isSmashEffect && !_endSmashEffect ) {
					if( (int)_smashEffectCounter > _smashedTime ) {
						_isSmashEffect = false;
						_endSmashEffect = true;
					}
					
					if( _eraseEffectCounter > _eraceTime ) {
						if(_battleEffectHit.isPlaying) _battleEffectHit.Stop();
						_iconRoot.SetActive(true);
						_eraseEffectCounter = 0.0f;
					}

					// Both counters start at zero and are only added to in the shown code. The
					// erase counter is reset each time the icons are shown.
					_smashEffectCounter += Time.deltaTime;
					_eraseEffectCounter += Time.deltaTime;

					if(_battleEffect.isPlaying)
					{
						if(_battleEffect.startColor.a > 0.0f)
						{
							// The particle start alpha drops by the frame time and is clamped at
							// 0. Starting from 1 at 60 fps, it loses about 0.0167 per frame and
							// reaches 0 in about one second.
							Color effAlfa = _battleEffect.startColor;
							effAlfa.a = effAlfa.a - Time.deltaTime;
							if(effAlfa.a < 0.0f) effAlfa.a = 0.0f;
							_battleEffect.startColor = effAlfa;
						}
					}

					if(_battleEffectHit.isPlaying)
					{
						if(_battleEffectHit.startColor.a > 0.0f)
						{
							Color effAlfa = _battleEffectHit.startColor;
							effAlfa.a = effAlfa.a - Time.deltaTime;
							if(effAlfa.a < 0.0f) effAlfa.a = 0.0f;
							_battleEffectHit.startColor = effAlfa;
						}
					}

					// The root stays active only while the smash runs, so once _endSmashEffect is
					// set the battle effect is hidden at dusk.
					_battleEffectRoot.SetActive(true);
				} else {
					_battleEffectRoot.SetActive(false);
				}

				// 表示していい状態で表示状態に切り替わったら
				if( _conquestInfo.status != 1 && isDispEffect ){
					_nightEffect.SetActive(true);
				}
				// それ以外なら表示しない
				else{
					_nightEffect.SetActive(false);
				}


			}
			// 夜じゃないなら
			else{
				// 陣地の状態が「戦闘可能」か「開始前」のものだったら
				if( _conquestInfo.status != 2 && _conquestInfo.status != 3 ){
					
					// The daytime smash matches the dusk one, and it also plays the clear sound.
					if( _conquestInfo.status == 1 && _isSmashEffect && !_endSmashEffect ) {
						if( (int)_smashEffectCounter > _smashedTime && _isSmashEffect ) {
							_isSmashEffect = false;
							_endSmashEffect = true;
						}

						// The sound plays after half a second. _isSmashSE is reset only in Awake,
						// so it plays at most once in the marker's lifetime.
						if( _smashEffectCounter > _smashedSETime && !_isSmashSE ) {
							SoundManager.GetSePlayer().PlaySE( "SE_KYOTEN_CLEAR" );
							_isSmashSE = true;
						}

						if( _eraseEffectCounter > _eraceTime ) {
							if(_battleEffectHit.isPlaying) _battleEffectHit.Stop();
							_iconRoot.SetActive(true);
							_eraseEffectCounter = 0.0f;
						}

						_smashEffectCounter += Time.deltaTime;
						_eraseEffectCounter += Time.deltaTime;

						if(_battleEffect.isPlaying)
						{
							if(_battleEffect.startColor.a > 0.0f)
							{
								Color effAlfa = _battleEffect.startColor;
								effAlfa.a = effAlfa.a - Time.deltaTime;
								if(effAlfa.a < 0.0f) effAlfa.a = 0.0f;
								_battleEffect.startColor = effAlfa;
							}
						}

						if(_battleEffectHit.isPlaying)
						{
							if(_battleEffectHit.startColor.a > 0.0f)
							{
								Color effAlfa = _battleEffectHit.startColor;
								effAlfa.a = effAlfa.a - Time.deltaTime;
								if(effAlfa.a < 0.0f) effAlfa.a = 0.0f;
								_battleEffectHit.startColor = effAlfa;
							}
						}

						_battleEffectRoot.SetActive(true);
					} else {
						_battleEffectRoot.SetActive(false);
					}
					_nightEffect.SetActive(false);
				}
				else{
					// 表示していい状態で表示状態に切り替わったら
					if( isDispEffect ){
						_battleEffectRoot.SetActive(true);
						_nightEffect.SetActive(false);
					}
					// それ以外なら表示しない
					else{
						_battleEffectRoot.SetActive(false);
						_nightEffect.SetActive(false);
					}
				}
			}
		}
	
		// 出現アニメーション開始しなさいって命令が来てたら
		if( _isStartAppear == true ){
			_appearAnimPos.Play(true);

			// The tween choice follows the same formidable-over-rare order as the icons, but it
			// does not check status 1.
			if( _conquestInfo.formidable_flag ){
				_appearBossAnimScale.Play(true);
			}
			else if( _conquestInfo.rare ){
				_appearRareAnimScale.Play(true);
			}
			else{
				_appearEnemyAnimScale.Play(true);
			}

			_isStartAppear = false;
		}
		
	}
	
	// アイテムの削除
	public void DestroyItem() {
		// Deactivates the object first, so it stops drawing and updating at once, then hands it to
		// NGUITools for destruction.
		gameObject.SetActive( false );
		NGUITools.Destroy( gameObject );
	}
	
	// アイテムの呼び出し
	public void BringIn() {
		gameObject.SetActive( true );
	}
	
	// アイテムを非表示にする
	public void Dismiss() {
		gameObject.SetActive( false );
	}
	
	// 拠点ボタン押した時の処理
	// 遠征画面遷移
	private void Execute() {
		// The home marker sends true to SelectConquestHome. Any other marker plays the touch sound
		// and sends its current ConquestParam to SelectConquestBattle on the parent stored at
		// init.
		if( _isHome ) {
			_parentObj.SendMessage( "SelectConquestHome", true );
		} else {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_parentObj.SendMessage( "SelectConquestBattle", _conquestInfo );
		}
	}

	public void FinishFadeIn(){
		isDispEffect = true;
	}
	
	public void setBattleEffect( bool flag ){
		isDispEffect = flag;
	}

	public void setSmashedEffect( bool flag ){
		// Acts only on a change of value. If the smash has already finished, raising the flag
		// again does not hide the icons, and UpdateConquestItem does not restart the sequence.
		if( (bool)_isSmashEffect != (bool)flag ) {
			_isSmashEffect = flag;

			// フラグが立った際は全体を1.5倍にして隠しておく
			if( flag && !_endSmashEffect ) {
				// Enlarges the battle root by 1.5 in x and y and hides the icons.
				// UpdateConquestItem shows the icons again once the erase counter passes its
				// threshold.
				_battleEffectRoot.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				_iconRoot.SetActive(false);
			}
		}
	}

	public bool isSmashedEffect() {
		return _isSmashEffect;
	}

	public bool isEndSmashedEffect() {
		return _endSmashEffect;
	}

	public int getBaseID() {
		return _conquestInfo.base_id;
	}
	
	// ボタンが押せるかどうかのセット
	public void setButtonEnable(bool flag) {
		// Writes to the collider only when the value differs.
		if(_coli.enabled != flag) {
			_coli.enabled = flag;
		}
	}
	
	// ヌルホームかどうか
	public bool isHome() {
		return _isHome;
	}

	// 出現時のアニメーションを開始する
	public void startAppearAnim() {
		_isStartAppear = true;
	}
}
