/*
 * Shows the result of a weapon evolution or reinforcement. It draws a rotating 3D weapon model in
 * a viewport, the name, rank icon and skill, and three stat gauges for attack, critical and guard
 * whose widths are points times _gageSize. Initialize picks evolution when the weapon id changed,
 * stores before and after values, and adds highlight tags for raised stats. It then draws the old
 * weapon and plays the panel animation. ApplyNewWeaponData turns on gauge stepping and, on
 * evolution, replaces the text, model and info message. While those flags are set, Update grows
 * the gauges one point every 0.1 seconds. StopResult jumps everything to its final state, and
 * IsEffectDone waits on the panel animation, the gauges and the info message.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelWeaponEffect : MonoBehaviour
{
	#region PUBLIC MEMBERS
	// カードモデルのビュー
	public UIViewport _modelView;
	// カードモデルのプレファブ
	public GameObject _nullChara3d;
	// カードモデルトランスフォーム
	public Transform _transModel;
	// 武器のトランスフォーム
	public Transform _nullWeapon;
	// 進化エフェクトのオブジェクト
	public GameObject _nullEvoEffect;
	// 進化／強化のロゴマーク
	public UISprite _effectLogo;
	// 武器名
	public UILabel _weaponName;
	// 武器ランク
	public UISprite _weaponRank;
	// ステータスゲージMAX
	public Transform[] _gageMax;
	// ステータスゲージアップ後
	public Transform[] _gageCurrent;
	// ステータスゲージアップ処理
	public Transform[] _gageUp;
	// ステータス名ラベル
	public UILabel[] _paraName;
	// ステータスゲージ数値ラベル
	public UILabel[] _gageVal;
	// 武器スキル名ラベル
	public UILabel _spEffect;
	// -- 武器ステータス名ラベル背景 --
	public UISlicedSprite _labelAtk;
	public UISlicedSprite _labelCritical;
	public UISlicedSprite _labelGuard;
	public UISlicedSprite _labelAbility;
	// 武器名プレート
	public GameObject _effectWeaponName;
	// パラメータ強化ロゴ
	public GameObject[] _nullParaTag;
	#endregion

	#region PRIVATE MEMBERS
	private Camera _cam2d;
	private CharaResultInfo _composeResult;
	private GameObject _weaponModelBefore;
	private GameObject _weaponModelAfter;
	private GameObject _objEffect;
	private GameObject _infoMsg;
	/// <summary>
	/// Highlight tag instances, hidden together by StopResult.
	/// </summary>
	private List<GameObject> _paraEffect;
	private int _weaponBefore;
	private int _weaponAfter;
	/// <summary>
	/// Per-stat arrays indexed 0 attack, 1 critical, 2 guard: start, currently drawn and target
	/// values, for the stat points and then for their maxima.
	/// </summary>
	private int[] _preParaVal;
	private int[] _curParaVal;
	private int[] _upParaVal;
	private int[] _preMaxVal;
	private int[] _curMaxVal;
	private int[] _upMaxVal;
	/// <summary>
	/// While set, Update keeps stepping the matching gauges.
	/// </summary>
	private bool _animatePara;
	private bool _animateMax;
	private bool _isEffectDone;
	/// <summary>
	/// Seconds left before the next gauge step.
	/// </summary>
	private float _counter;
	private bool _playSE;
	/// <summary>
	/// Degrees the model turns each frame, so the spin speed follows the frame rate.
	/// </summary>
	private float _rotAngle;
	private readonly int _gageSize = 12;     // ゲージ 1マス（画像サイズ）
	private readonly string _logoEvo = "Reward_gui_WeaponEvo_01"; // 進化ロゴ画像名
	private readonly string _logoRein = "Reward_gui_WeaponUp_01"; // 強化ロゴ画像名
	private string _animName;                // ロゴ画像アニメーション名
	/// <summary>
	/// Indexed by weapon rank, with ranks 0 and 1 both showing the C icon.
	/// </summary>
	private readonly string[] _weaponRankIconName = { "main_gui_GradeIcon_C_01"
		, "main_gui_GradeIcon_C_01", "main_gui_GradeIcon_B_01"
		, "main_gui_GradeIcon_A_01", "main_gui_GradeIcon_S_01" };	// 武器レアリティアイコン名
	#endregion

	#region MONOBEHAVIOUR METHODS
	/// <summary>
	/// アウェイク
	/// </summary>
	void Awake()
	{
		_composeResult = null;
		_weaponModelBefore = null;
		_weaponModelAfter = null;
		_infoMsg = null;
		// A capacity of four matches at most three stat tags plus one skill tag.
		_paraEffect = new List<GameObject>( 4 );
		_preParaVal = new int[3];
		_curParaVal = new int[3];
		_upParaVal = new int[3];
		_preMaxVal = new int[3];
		_curMaxVal = new int[3];
		_upMaxVal = new int[3];
		_animatePara = false;
		_animateMax = false;
		_isEffectDone = false;
		_playSE = false;
		_rotAngle = 0.4f;
	}

	/// <summary>
	/// アップデート
	/// </summary>
	void Update()
	{
		if ( _nullChara3d.activeSelf )
		{
			_transModel.Rotate( Vector3.forward, _rotAngle );
		}

		// ゲージアニメーション
		if ( _animatePara || _animateMax )
		{
			// Steps only when the counter has run out, so each gauge grows by one point per 0.1
			// seconds.
			if ( _counter <= 0f )
			{
				Vector3 val;
				if ( _animatePara )
				{
					_animatePara = false;
					int diff = 0;
					for ( int i = 0; i < 3; i++ )
					{
						// A drop snaps the base gauge at once, while a rise grows the overlay
						// gauge by one point. For example, attack 3 to 5 sets the overlay to 48
						// and then 60 wide; the next pass finds no difference and clears the flag.
						diff = _upParaVal[i] - _curParaVal[i];
						if ( diff < 0 )
						{
							// 現在値と比較して上昇値が小さい場合はゲージ一瞬で表示
							_curParaVal[i] = _upParaVal[i];
							val = _gageCurrent[i].localScale;
							val.x = _upParaVal[i] * _gageSize;
							_gageCurrent[i].localScale = val;
						}
						else if ( diff > 0 )
						{
							_curParaVal[i]++;
							val = _gageUp[i].localScale;
							val.x = _curParaVal[i] * _gageSize;
							_gageUp[i].localScale = val;
							_animatePara = true;
							_counter = 0.1f;
						}
					}
				}

				if ( _animateMax )
				{
					_animateMax = false;
					int diff = 0;
					for ( int i = 0; i < 3; i++ )
					{
						// Maxima step the same way but resize the max gauge itself, which already
						// shows the old maximum.
						diff = _upMaxVal[i] - _curMaxVal[i];
						if ( diff < 0 )
						{
							// 現在値と比較して上昇値が小さい場合はゲージ一瞬で表示
							_curMaxVal[i] = _upMaxVal[i];
							val = _gageMax[i].localScale;
							val.x = _upMaxVal[i] * _gageSize;
							_gageMax[i].localScale = val;
						}
						else if ( diff > 0 )
						{
							_curMaxVal[i]++;
							val = _gageMax[i].localScale;
							val.x = _curMaxVal[i] * _gageSize;
							_gageMax[i].localScale = val;
							_animateMax = true;
							_counter = 0.1f;
						}
					}
				}

				// The sound plays once for each step that still has work left.
				if ( _animatePara || _animateMax )
				{
					SoundManager.GetSePlayer().PlaySE( "SE_EXP_UP" );
				}

			}
			_counter -= Time.deltaTime;
		}

		// Latches true once the panel animation stops, and stays true.
		if ( ( !_isEffectDone ) && ( !GetComponent<Animation>().isPlaying ) )
		{
			_isEffectDone = true;
		}
	}
	#endregion

	#region PUBLIC METHODS
	public void Initialize( Camera cam2d, CharaResultInfo result, bool playSE )
	{
		_modelView.sourceCamera = cam2d;
		_composeResult = result;
		_playSE = playSE;

		CharaLvInfo before = result.prev;
		CharaLvInfo after = result.now;
		_weaponBefore = before.weaponid;
		_weaponAfter = after.weaponid;
		// Both weapons' parameters are read up front: the old one draws the panel now, and the new
		// one gives the target maxima.
		weaponParameter weaponBefore = DataManager.weapon.get( before.weaponid );
		weaponParameter weaponAfter = DataManager.weapon.get( after.weaponid );
		GameObject obj = null;
		_animName = "Result_LogoResultWeapon00";

		// Loaded on first need and shared by every highlight tag.
		GameObject objPrefab = null;

		// 進化と強化で演出を切り分ける
		if ( before.weaponid != after.weaponid )
		{
			// 進化演出
			_effectLogo.spriteName = _logoEvo;
			// A changed skill gets its own tag on the fourth anchor, so _nullParaTag needs at
			// least four entries on evolution.
			if ( weaponBefore.skill != weaponAfter.skill )
			{
				if ( objPrefab == null )
				{
					objPrefab = (GameObject)Resources.Load( "2D/Prefab/Compose/eff_square_add" );
				}
				obj = NGUITools.AddChild( _nullParaTag[ 3 ], objPrefab );
				_paraEffect.Add( obj );
			}
			// The item-info message and upgrade effect are built hidden here, then shown by
			// ApplyNewWeaponData and SetWeaponAfter. In the reinforce branch neither is built, and
			// _infoMsg stays null.
			_infoMsg = NGUITools.AddChild( this.transform.parent.gameObject, (GameObject)Resources.Load( "2D/Prefab/Map/Panel_GetItem_Info" ) );
			Vector3 pos = _infoMsg.transform.localPosition;
			pos.y = -90f;
			pos.z = -1f;
			_infoMsg.transform.localPosition = pos;
			_infoMsg.SetActive( false );
			_objEffect = NGUITools.AddChild( _nullEvoEffect, (GameObject)Resources.Load( "2D/Prefab/Common/Panel_WeaponUpEffect" ) );
			_objEffect.SetActive( false );
			_animName = "Result_LogoResultWeapon01";
		}
		else
		{
			// 強化演出
			_effectLogo.spriteName = _logoRein;
			// Reinforcement keeps the same weapon, so the name plate is not shown.
			_effectWeaponName.SetActive( false );
			_infoMsg = null;
		}

		_preParaVal[ 0 ] = before.attackOpt;
		_preParaVal[ 1 ] = before.criticalOpt;
		_preParaVal[ 2 ] = before.guardOpt;
		_upParaVal[ 0 ] = after.attackOpt;
		_upParaVal[ 1 ] = after.criticalOpt;
		_upParaVal[ 2 ] = after.guardOpt;
		_preMaxVal[ 0 ] = weaponBefore.attackMax;
		_preMaxVal[ 1 ] = weaponBefore.criticalMax;
		_preMaxVal[ 2 ] = weaponBefore.guardMax;
		_upMaxVal[ 0 ] = weaponAfter.attackMax;
		_upMaxVal[ 1 ] = weaponAfter.criticalMax;
		_upMaxVal[ 2 ] = weaponAfter.guardMax;
		// Drawn values start at the old values, and only stats that rose get a highlight tag.
		for ( int i = 0; i < 3; i++ )
		{
			_curParaVal[ i ] = _preParaVal[ i ];
			_curMaxVal[ i ] = _preMaxVal[ i ];
			if ( _upParaVal[ i ] - _preParaVal[ i ] > 0 )
			{
				if ( objPrefab == null )
				{
					objPrefab = (GameObject)Resources.Load( "2D/Prefab/Compose/eff_square_add" );
				}
				obj = NGUITools.AddChild( _nullParaTag[ i ], objPrefab );
				_paraEffect.Add( obj );
			}
		}

		SetWeaponData( before, weaponBefore );

		// SetWeaponBefore turns the model root back on once the model is placed.
		_nullChara3d.SetActive( false );

		SetWeaponBefore( _weaponBefore );

		// 初期演出セット
		GetComponent<Animation>().Play( _animName );
	}

	/// <summary>
	/// 　合成エフェクトが終了しているかを返す
	/// </summary>
	public bool IsEffectDone()
	{
		// The info message exists only on evolution; while its animation plays, the result is not
		// done.
		bool done = _isEffectDone && !_animatePara && !_animateMax;
		if ( _infoMsg != null && _infoMsg.GetComponent<Animation>().isPlaying )
		{
			done = false;
		}
		return done;
	}

	/// <summary>
	/// ボタン押下で動画を停止する
	/// </summary>
	public void StopResult()
	{
		_effectWeaponName.SetActive( false );
		foreach ( var obj in _paraEffect )
		{
			obj.SetActive( false );
		}
		// Sampling the clip at its end leaves the panel in its final pose.
		GetComponent<Animation>().Stop();
		AnimationClip clip = GetComponent<Animation>().GetClip( _animName );
		clip.SampleAnimation( gameObject, clip.length );
		// Runs before the gauges are forced, so the evolved name, skill and model are in place;
		// the gauge flags it sets are cleared again below.
		ApplyNewWeaponData();
		if ( _infoMsg != null )
		{
			_infoMsg.GetComponent<Animation>().Stop();
			clip = _infoMsg.GetComponent<Animation>().clip;
			clip.SampleAnimation( _infoMsg, clip.length );
		}

		// ゲージを強制的に最大値にする
		int diff = 0;
		Vector3 val;
		for ( int i = 0; i < 3; i++ )
		{
			// Follows Update's rule: a drop goes on the base gauge and a rise on the overlay, each
			// set straight to the target width.
			diff = _upParaVal[ i ] - _curParaVal[ i ];
			if ( diff < 0 )
			{
				// 現在値と比較して上昇値が小さい場合はゲージ一瞬で表示
				val = _gageCurrent[ i ].localScale;
				val.x = _upParaVal[ i ] * _gageSize;
				_gageCurrent[ i ].localScale = val;
			}
			else if ( diff > 0 )
			{
				val = _gageUp[ i ].localScale;
				val.x = _upParaVal[ i ] * _gageSize;
				_gageUp[ i ].localScale = val;
			}
			_curParaVal[ i ] = _upParaVal[ i ];
		}
		// Maxima jump straight to the new weapon's values.
		for ( int i = 0; i < 3; i++ )
		{
			val = _gageMax[ i ].localScale;
			val.x = _upMaxVal[ i ] * _gageSize;
			_gageMax[ i ].localScale = val;
		}

		_animatePara = false;
		_animateMax = false;
		_isEffectDone = true;
	}

	// カードモデルの表示・非表示切り替え
	public void HideModel( bool hide )
	{
		_nullChara3d.SetActive( ! hide );
	}
	#endregion

	#region PRIVATE METHODS
	private void SetWeaponData( CharaLvInfo before, weaponParameter weapon )
	{
		_weaponName.text = weapon.name;
		
		// ランク
		int rank = weapon.rank;
		// Rank must be 0 to 4 to index the icon names.
		_weaponRank.spriteName = _weaponRankIconName[ rank ];

		// ステータス名ラベルと背景の色
		WeaponInfo.setWeaponPlateColor( _labelAtk, _paraName[ 0 ], weapon.type_atk );
		WeaponInfo.setWeaponPlateColor( _labelCritical, _paraName[ 1 ], weapon.type_cri );
		WeaponInfo.setWeaponPlateColor( _labelGuard, _paraName[ 2 ], weapon.type_grd );

		// ステータス名のスケール調整
		for ( int i = 0; i < 3; i++ )
		{
			// Labels are squeezed to fit within 126 units.
			AdjustTxtWidth( _paraName[ i ], _paraName[ i ].text, 126f );
		}

		// 武器ステータス関連
		Vector3 val = _gageMax[ 0 ].localScale;
		val.x = weapon.attackMax * _gageSize;
		_gageMax[ 0 ].localScale = val;
		_gageVal[ 0 ].text = weapon.attackMax.ToString();

		val = _gageMax[ 1 ].localScale;
		val.x = weapon.criticalMax * _gageSize;
		_gageMax[ 1 ].localScale = val;
		_gageVal[ 1 ].text = weapon.criticalMax.ToString();

		val = _gageMax[ 2 ].localScale;
		val.x = weapon.guardMax * _gageSize;
		_gageMax[ 2 ].localScale = val;
		_gageVal[ 2 ].text = weapon.guardMax.ToString();

		// Base gauges show the old points, while the overlay starts empty and grows in Update.
		val = _gageCurrent[ 0 ].localScale;
		val.x = before.attackOpt * _gageSize;
		_gageCurrent[ 0 ].localScale = val;

		val = _gageCurrent[ 1 ].localScale;
		val.x = before.criticalOpt * _gageSize;
		_gageCurrent[ 1 ].localScale = val;

		val = _gageCurrent[ 2 ].localScale;
		val.x = before.guardOpt * _gageSize;
		_gageCurrent[ 2 ].localScale = val;

		for ( int i = 0; i < 3; i++ )
		{
			val = _gageUp[ i ].localScale;
			val.x = 0;
			_gageUp[ i ].localScale = val;
		}

		skillParameter effect = DataManager.skill.get( weapon.skill );
		if ( effect != null )
		{
			// Removes literal backslash-n sequences from the stored skill name so it reads as one
			// line, then fits it into 197 units.
			string skillName = effect.name.Replace( "\\n", string.Empty );
			_spEffect.text = skillName;
			AdjustTxtWidth( _spEffect, skillName, 197f );
		}
		else
		{
			_spEffect.text = string.Empty;
		}
	}

	/// <summary>
	/// 武器ステータスを適用
	/// </summary>
	private void ApplyNewWeaponData()
	{
		// Point stepping always starts; max stepping starts only on evolution, after the new
		// weapon is shown.
		_animateMax = false;
		_animatePara = true;
		if ( _composeResult.prev.weaponid != _composeResult.now.weaponid )
		{
			CharaLvInfo after = _composeResult.now;
			weaponParameter weapon = DataManager.weapon.get( after.weaponid );
			_weaponName.text = weapon.name;

			// ランク
			int rank = weapon.rank;
			_weaponRank.spriteName = _weaponRankIconName[ rank ];

			// ステータス名ラベルと背景の色
			WeaponInfo.setWeaponPlateColor( _labelAtk, _paraName[ 0 ], weapon.type_atk );
			WeaponInfo.setWeaponPlateColor( _labelCritical, _paraName[ 1 ], weapon.type_cri );
			WeaponInfo.setWeaponPlateColor( _labelGuard, _paraName[ 2 ], weapon.type_grd );

			// ステータス名のスケール調整
			for( int i = 0; i < 3; i++ )
			{
				AdjustTxtWidth( _paraName[ i ], _paraName[ i ].text, 126f );
			}

			// 武器ステータス関連
			_gageVal[ 0 ].text = weapon.attackMax.ToString();
			_gageVal[ 1 ].text = weapon.criticalMax.ToString();
			_gageVal[ 2 ].text = weapon.guardMax.ToString();

			skillParameter effect = DataManager.skill.get( weapon.skill );
			if ( effect != null )
			{
				string skillName = effect.name.Replace( "\\n", string.Empty );
				_spEffect.text = skillName;
				// The skill label here fits 253 units, wider than the 197 used for the old weapon.
				AdjustTxtWidth( _spEffect, skillName, 253f );
			}
			else
			{
				_spEffect.text = string.Empty;
			}

			// 獲得アイテム演出を表示
			_infoMsg.SetActive( true );
			// Inactive labels are included, and the first one receives the evolution message.
			UILabel[] infoLabel = _infoMsg.GetComponentsInChildren<UILabel>( true );
			if ( infoLabel[ 0 ] != null )
			{
				infoLabel[ 0 ].text = "武器が「" + weapon.name + "」に進化しました！";
			}

			// 武器モデルの置き換え
			_weaponModelBefore.SetActive( false );
			SetWeaponAfter( _weaponAfter );

			_animateMax = true;
		}
	}

	private void SetWeaponBefore( int weaponId )
	{
		// モデルの生成
		_weaponModelBefore = CharacterFactory.CreateWeapon( weaponId );

		// 親子関係の作成
		Transform transActive = _weaponModelBefore.transform;
		// Parented to _nullWeapon, whose position is set below from the mesh bounds.
		transActive.parent = _nullWeapon;

		// 指定したレイヤーに変更
		int newLayer = LayerMask.NameToLayer( "Player" );
		SetLayerRecursively( _weaponModelBefore, newLayer );

		// 初期演出防止
		_weaponModelBefore.GetComponent<Animation>().enabled = false;

		// 取得したモデルから最大スケールを計算
		Mesh mesh = null;
		// The mesh comes from the root's MeshFilter or, failing that, from the first child filter,
		// inactive ones included.
		MeshFilter meshFilter = _weaponModelBefore.GetComponent<MeshFilter>();
		if ( meshFilter == null )
		{
			MeshFilter[] meshChildren = _weaponModelBefore.GetComponentsInChildren<MeshFilter>(true);
			if ( meshChildren != null && meshChildren.Length > 0 )
			{
				mesh = meshChildren[ 0 ].mesh;
			}
		}
		else
		{
			mesh = meshFilter.mesh;
		}

		if ( mesh != null )
		{
			// サイズの設定
			Bounds totalBounds = mesh.bounds;
			Vector3 size = Vector3.one;
			// Scales so the mesh's depth becomes one unit, capped at 1.3. A depth of 2 gives 0.5,
			// while a depth of 0.5 would give 2 and is cut to 1.3.
			size *= 1 / totalBounds.size.z;
			Vector3 tmpVec = Vector3.zero;
			// The anchor depth comes from the bounds centre and the uncapped scale, plus a fixed
			// 0.4.
			tmpVec.z = totalBounds.center.z + ( 0.4f - totalBounds.center.z * size.z ); // モデル調整
			
			_nullWeapon.localPosition = tmpVec;

			if ( size.x > 1.3f )
			{
				size.x = 1.3f;
				size.y = 1.3f;
				size.z = 1.3f;
			}
			transActive.localScale = size;

			// オフセットの設定
			tmpVec = Vector3.zero;
			tmpVec.z = -totalBounds.center.z;
			transActive.localPosition = tmpVec;
		}
		else
		{
			// Without a mesh the model is hidden, but the model root is still shown below.
			DebugUtils.LogError( "Weapon MeshFilter == null! weaponId = " + weaponId );
			_weaponModelBefore.SetActive( false );
		}

		_nullChara3d.SetActive( true );
	}

	private void SetWeaponAfter( int weaponId )
	{
		// モデルの生成
		_weaponModelAfter = CharacterFactory.CreateWeapon( weaponId );

		// 親子関係の作成
		Transform transActive = _weaponModelAfter.transform;
		// Placed the same way as the old model in SetWeaponBefore. At the end it shows the hidden
		// effect from Initialize, which exists only on evolution.
		transActive.parent = _nullWeapon;

		// 指定したレイヤーに変更
		int newLayer = LayerMask.NameToLayer( "Player" );
		SetLayerRecursively( _weaponModelAfter, newLayer );

		// 初期演出防止
		_weaponModelAfter.GetComponent<Animation>().enabled = false;

		// 取得したモデルから最大スケールを計算
		Mesh mesh = null;
		MeshFilter meshFilter = _weaponModelAfter.GetComponent<MeshFilter>();
		if ( meshFilter == null )
		{
			MeshFilter[] meshChildren = _weaponModelAfter.GetComponentsInChildren<MeshFilter>(true);
			if ( meshChildren != null && meshChildren.Length > 0 )
			{
				mesh = meshChildren[ 0 ].mesh;
			}
		}
		else
		{
			mesh = meshFilter.mesh;
		}

		if ( mesh != null )
		{
			// サイズの設定
			Bounds totalBounds = mesh.bounds;
			Vector3 size = Vector3.one;
			size *= 1 / totalBounds.size.z;
			Vector3 tmpVec = Vector3.zero;
			tmpVec.z = totalBounds.center.z + ( 0.4f - totalBounds.center.z * size.z ); // モデル調整
			
			_nullWeapon.localPosition = tmpVec;

			if ( size.x > 1.3f )
			{
				size.x = 1.3f;
				size.y = 1.3f;
				size.z = 1.3f;
			}
			transActive.localScale = size;

			// オフセットの設定
			tmpVec = Vector3.zero;
			tmpVec.z = -totalBounds.center.z;
			transActive.localPosition = tmpVec;
		}
		else
		{
			DebugUtils.LogError( "Weapon MeshFilter == null! weaponId = " + weaponId );
			_weaponModelAfter.SetActive( false );
		}

		_objEffect.SetActive( true );
	}

	private void SetLayerRecursively( GameObject obj, int layer )
	{
		obj.layer = layer;
		Transform trans = obj.transform;
		Transform child = null;
		
		// The child count is read once, and the recursion reaches every descendant.
		for ( int i = 0, max = trans.childCount; i < max; i++ )
		{
			child = trans.GetChild( i );
			
			// レイヤーの設定
			child.gameObject.layer = layer;
			
			if ( child.childCount > 0 )
			{
				// 再帰処理
				SetLayerRecursively( child.gameObject, layer );
			}
		}
	}

	/// <summary>
	/// テキストが所定の幅内に収まるように左右のスケールを調整
	/// </summary>
	private void AdjustTxtWidth( UILabel label, string txt, float maxWidth )
	{
		Vector3 transScale = label.cachedTransform.localScale;
		Vector2 txtSize = label.font.CalculatePrintedSize( txt, false, UIFont.SymbolStyle.None );
		// Printed width times the vertical scale gives the shown width. Example: a vertical scale
		// of 20 and a printed width of 8 give 160, above a 126 limit, so the horizontal scale
		// becomes 20 × 126 / 160 = 15.75.
		float currWidth = transScale.y * txtSize.x;

		if ( currWidth > maxWidth )
		{
			transScale.x = transScale.y * ( maxWidth / currWidth );
		}
		else
		{
			// Text that fits keeps equal horizontal and vertical scale.
			transScale.x = transScale.y;
		}
		label.cachedTransform.localScale = transScale;
	}
	
	private void PlaySE()
	{
		// Plays the jingle only when Initialize was told to.
		if ( _playSE )
		{
			SoundManager.GetSePlayer().PlaySE( "JINGLE_LEVEL_UP" );
		}
	}
	#endregion
}
