using UnityEngine;
using System.Collections.Generic;

//! バトルフィールド(地面)のマス目と背景を管理するクラス
/*!
地面は横 groundWidth マス、奥行き groundDepth ラインのグリッド。
x は左(敵側)から右(味方側)へ、z は手前のライン0から奥へ増える。
右端の playerAreaWidth マスが味方の配置エリアで、その先頭列が frontLine。
*/
public class GroundManager : MonoBehaviour
{
	//! 背景の色モード
	public enum eBgColorMode
	{
		Normal,			//!< 通常
		SkillExec,		//!< エクストラスキル実行中(背景を暗くする)
	}

	//! フィールド変化のパターン(スキルパラメータの値がそのまま入る)
	public enum eFieldChangePattern
	{
		kNone,
	}

	public const float GridWidth = 1.5f;		//!< 1マスの横幅
	public const float GridDepth = 1.0f;		//!< 1ラインの奥行き

	public static int groundWidth = 10;			//!< 横のマス数
	public static int groundDepth = 3;			//!< 奥行きのライン数
	public static int playerAreaWidth = 5;		//!< 味方エリアのマス数
	public static int frontLine = 5;			//!< 味方エリア先頭のマス

	static GroundManager _instance;

	public BattleManager.eBattleFieldType _kBattleFieldType = BattleManager.eBattleFieldType.kBattle;

	int _stageNo;
	eBgColorMode _colorMode = eBgColorMode.Normal;
	Color _bgColor = Color.white;
	Color _charaColor = Color.white;
	Color _bgColorFrom = Color.white;
	Color _charaColorFrom = Color.white;
	Color _bgColorTo = Color.white;
	Color _charaColorTo = Color.white;
	float _colorTime;
	float _colorTimeCount;
	CharaBehavior _colorExceptChara;
	Vector3 _cameraOffset;
	CameraManager _renderTextureCamera;
	eFieldChangePattern _fieldPattern = eFieldChangePattern.kNone;
	float _fieldChangeTime;
	float _fieldDuration;

	public static GroundManager Get()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this) {
			_instance = null;
		}
	}

	//! フィールドの種類とステージ番号からグリッドの大きさを決める
	public void Setup(BattleManager.eBattleFieldType type, int stageNo)
	{
		_kBattleFieldType = type;
		_stageNo = stageNo;
		// The 0508 fields are the wide raid fields with five lines; every other field has three.
		groundDepth = (type == BattleManager.eBattleFieldType.kBattle) ? 3 : 5;
		groundWidth = 10;
		playerAreaWidth = 5;
		frontLine = groundWidth - playerAreaWidth;
	}

	public int GetStageNo()
	{
		return _stageNo;
	}

	//! マス(x,z)の中心座標
	public static Vector3 GetPos(int x, int z)
	{
		return new Vector3((x + 0.5f) * GridWidth, 0.0f, GetPosZ(z));
	}

	//! ライン z の奥行き座標
	public static float GetPosZ(int z)
	{
		return z * GridDepth;
	}

	public static int GetGroundX(float x)
	{
		return Mathf.FloorToInt(x / GridWidth);
	}

	public static int GetGroundZ(float z)
	{
		return Mathf.FloorToInt(z / GridDepth + 0.5f);
	}

	//! 座標が乗っているマスの中心
	public static Vector3 GetGroundPos(Vector3 pos)
	{
		return GetPos(GetGroundX(pos.x), GetGroundZ(pos.z));
	}

	public static float GetPosXMin()
	{
		return 0.0f;
	}

	public static float GetPosXMax()
	{
		return groundWidth * GridWidth;
	}

	public static float GetPosZMin()
	{
		return -0.5f * GridDepth;
	}

	public static float GetPosZMax()
	{
		return (groundDepth - 0.5f) * GridDepth;
	}

	//! 幅 width の範囲が地面からはみ出さないように中心 x を寄せる
	public static float ClampPosX(float x, float width = 0.0f)
	{
		float half = width * 0.5f;
		return Mathf.Clamp(x, GetPosXMin() + half, Mathf.Max(GetPosXMin() + half, GetPosXMax() - half));
	}

	public static float ClampPosZ(float z, float height = 0.0f)
	{
		float half = height * 0.5f;
		return Mathf.Clamp(z, GetPosZMin() + half, Mathf.Max(GetPosZMin() + half, GetPosZMax() - half));
	}

	public static bool isInboundX(Vector3 pos)
	{
		return pos.x >= GetPosXMin() && pos.x <= GetPosXMax();
	}

	//! 現在のラインから range 以内の別のラインをランダムに選ぶ。無ければ現在のライン
	public static int GetRandomLine(int line, int range)
	{
		List<int> lines = new List<int>();
		for (int z = line - range; z <= line + range; z++) {
			if (z != line && z >= 0 && z < groundDepth) {
				lines.Add(z);
			}
		}
		if (lines.Count == 0) {
			return line;
		}
		return lines[Random.Range(0, lines.Count)];
	}

	//! キャラ位置から体の中ほどに出すエフェクトのオフセット(カメラ側に少し寄せる)
	public static Vector3 GetOffsetEffect()
	{
		return new Vector3(0.0f, 0.5f, -0.1f);
	}

	//! キャラの背後に出すエフェクトのオフセット
	public static Vector3 GetOffsetEffectBack()
	{
		return new Vector3(0.0f, 0.5f, 0.1f);
	}

	//! 背景とキャラの色を time 秒かけて変える。except_chara は元の色のまま
	public void SetColorMode(eBgColorMode mode, Color bg_color, Color chara_color, float time, CharaBehavior except_chara)
	{
		_colorMode = mode;
		_bgColorFrom = _bgColor;
		_charaColorFrom = _charaColor;
		_bgColorTo = bg_color;
		_charaColorTo = chara_color;
		_colorTime = time;
		_colorTimeCount = 0.0f;
		_colorExceptChara = except_chara;
		if (time <= 0.0f) {
			_bgColor = bg_color;
			_charaColor = chara_color;
		}
	}

	public Color GetCharaColor()
	{
		return _charaColor;
	}

	//! カメラの揺れやズームの移動量を背景にも伝える
	public void mainCameraOffset(ref Vector3 mov)
	{
		_cameraOffset = mov;
	}

	//! 走者描画用テクスチャを描くカメラを覚える
	public void setRenderTextureCamera(CameraManager camera)
	{
		_renderTextureCamera = camera;
	}

	//! フィールド変化を開始する。duration 秒後(0以下なら変化したまま)に元に戻る
	public void startChangeField(eFieldChangePattern pattern, int duration, float time, Vector3 camera_pos, Vector3 pos, CharaBehavior attacker, bool force_lock, bool ground_pattern)
	{
		// A running change is kept when it is locked and this request does not force it.
		if (_fieldPattern != eFieldChangePattern.kNone && !force_lock && _fieldDuration > 0.0f) {
			return;
		}
		_fieldPattern = pattern;
		_fieldChangeTime = time;
		_fieldDuration = duration;
	}

	void Update()
	{
		float dt = BattleManager.GetDeltaTime();
		if (_colorTime > 0.0f && _colorTimeCount < _colorTime) {
			_colorTimeCount += dt;
			float rate = Mathf.Clamp01(_colorTimeCount / _colorTime);
			_bgColor = Color.Lerp(_bgColorFrom, _bgColorTo, rate);
			_charaColor = Color.Lerp(_charaColorFrom, _charaColorTo, rate);
		}
		if (_fieldPattern != eFieldChangePattern.kNone && _fieldDuration > 0.0f) {
			_fieldDuration -= dt;
			if (_fieldDuration <= 0.0f) {
				_fieldPattern = eFieldChangePattern.kNone;
			}
		}
	}
}
