/*
 * Drives the visual state of a character's skinned mesh: status tints, damage flashes, facing
 * rotation, position shake, blinking and show/hide fades, including a swap to a translucent
 * outline shader. Awake caches the renderer, its materials and bounds, and creates the material
 * cache. Most public setters only record modes and timers, and Update advances them each frame.
 * Update then writes the resulting blend and add colors to every captured material and to the
 * renderer's current material. Shader variants are chosen by eShaderFlag bits through
 * getCharaMaterial, and toMaterial copies all of this state onto another instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharaMaterial : MonoBehaviour
{
	/// <summary>
	/// OneShot and OneShotX shake on Y and X with an amplitude that decays to zero over the given
	/// time. AllTime shakes on X at constant amplitude until the mode is changed.
	/// </summary>
	public enum eShakeMode
	{
		None,
		OneShot,
		AllTime,
		OneShotX,
	}

	/// <summary>
	/// Fraction of the remaining gap that Update closes each frame. With speed 0.1, turning from 0
	/// toward 1 gives 0.1, then 0.19, then 0.271, and so on.
	/// </summary>
	public float DirectionSpeed { set { _DirectionSpeed = value; } }

	private enum eMatMode
	{
		None,
		ParamUp,
		Stop,
		Heal,
		SteelGuard,
	}

	/// <summary>
	/// Bits are built from eShaderFlagNumber positions, so kTransparence is 1. The combined value,
	/// cast to int, keys both the inner _shaderTable dictionaries and _charaMaterialDictionary.
	/// </summary>
	[Flags]
	private enum eShaderFlag
	{
		kNormal = 0,
		kTransparence = 1 << (int)eShaderFlagNumber.kTransparence,
	}

	private enum eShaderFlagNumber
	{
		kTransparence,
	}

	private Transform _myTransform;
	private SkinnedMeshRenderer _renderer;
	/// <summary>
	/// Instanced materials captured once in Awake. Color writes go to each of these as well as to
	/// whatever renderer.material currently is.
	/// </summary>
	private Material[] _rendererMaterials;

	/// <summary>
	/// Half the renderer's bounds height, with a compressed copy for radii above 0.8 (see Awake).
	/// </summary>
	private float _orgBoundRadius;
	private float _newBoundRadius;

	private CharaBehavior _myBehavior;
	private float _DirectionCurrent;
	private float _DirectionTarget;
	private float _DirectionSpeed = 0.1f;
	private Color _baseColor;
	private Color _nowBlendColor = Color.white;
	private Color _nowAddColor = Color.black;
	private float _blendRate;

	private eMatMode _matMode;

	private float _modeCount;

	/// <summary>
	/// Damage flash timer: it counts down from 0.4 against a fade span of 0.3, so the flash holds
	/// full strength for the first 0.1 seconds.
	/// </summary>
	private float _dmgCount;
	private float _dmgCountMax;
	private bool _dmgPoison;

	private bool _isVisible;
	/// <summary>
	/// Starts at 1.0 on a visibility change, and Update blinks the character until it runs out.
	/// </summary>
	private float _visibleTimer;
	private float _visibleTimerStart;

	// 透明にする＜半透明にする用
	private bool _bTransVisible = false;

	private bool _isBlink;
	private float _blinkTimer;

	private bool _isBlink2;
	private float _blink2Timer;

	// 揺れ用の設定
	private eShakeMode _ShakeMode = eShakeMode.None;
	private float _ShakeCount;
	private float _ShakeCountMax;
	private float _ShakeScale;
	private Vector3 _ShakeDefPos;
	private const float SHAKE_DEFAULT_VOLUME = 0.1f;
	/// <summary>
	/// Degrees per second fed through Deg2Rad, so about 13.9 Hz for the low wave and 36.1 Hz for
	/// the high wave, which is weighted by SHAKE_LOW_BIAS.
	/// </summary>
	private const float SHAKE_HIGH_FREQ = 13000;
	private const float SHAKE_LOW_FREQ = 5000;
	private const float SHAKE_LOW_BIAS = 0.02f;

	// 半透明に使うためのマテリアル
	private Material _normalMaterial;
	private Material _invisibleMaterial;
	/// <summary>
	/// Its parity picks the outline alpha on each translucent blink step.
	/// </summary>
	private int _visibleTransCount = 0;
	/// <summary>
	/// Outline alpha used while translucent; Awake lowers it to 0.1 for enemies.
	/// </summary>
	private float _visibleTransAlpha = 0.4f;

	// 追加に使うシェーダー表
	private static readonly Dictionary<string, Dictionary<int, string>> _shaderTable = new Dictionary<string, Dictionary<int, string>>
	{
		// Batista/OutlineWrappedAnisoSpecular
		{
			"Batista/OutlineWrappedAnisoSpecular", new Dictionary<int, string>
			{
				{ 0, "Batista/OutlineWrappedAnisoSpecular" },
				{ 1, "Batista/Outline_Trans" },
			}
		},
		// Batista/OutlineLite
		{
			"Batista/OutlineLite", new Dictionary<int, string>
			{
				{ 0, "Batista/OutlineLite" },
				{ 1, "Batista/Outline_Trans" },
			}
		},
	};
	// 追加に使うシェーダー格納ディクショナリ
	private Dictionary<int,Material> _charaMaterialDictionary;
	// 追加に使うシェーダー格納ディクショナリのキー
	private eShaderFlag _charaShaderType = eShaderFlag.kNormal;

	private UnityEngine.Transform cachedTransform
	{
		get
		{
			return _myTransform;
		}
	}

	// 追加に使うシェーダー取得
	private Material getCharaMaterial()
	{
		// Resolution order: the normal material when there is no cache or the flags are kNormal,
		// then a cached entry, then a material built from the shader mapped in _shaderTable for
		// the normal shader's name. For example, "Batista/OutlineLite" with kTransparence maps to
		// "Batista/Outline_Trans". If Shader.Find fails, nothing is cached and the next call tries
		// again. If the name is not in the table, the normal material is returned uncached.
		if (_charaMaterialDictionary == null)
		{
			return _normalMaterial;
		}
		if (_charaShaderType == eShaderFlag.kNormal)
		{
			return _normalMaterial;
		}
		if (_charaMaterialDictionary.ContainsKey((int)_charaShaderType))
		{
			var mat = _charaMaterialDictionary[(int)_charaShaderType];
			return mat;
		}

		int nextShaderType = (int)_charaShaderType;
		string currentShaderName = _normalMaterial.shader.name;
		if (_shaderTable.ContainsKey(currentShaderName))
		{
			var att = _shaderTable[currentShaderName];
			Material ret = null;
			if (att.ContainsKey(nextShaderType))
			{
				string shaderName = att[nextShaderType];
				if (!string.IsNullOrEmpty(shaderName))
				{
					Shader shader = Shader.Find(shaderName);
					if (shader != null)
					{
						// The new material carries only the shader. The add/remove/set callers
						// copy properties into it before assigning it.
						ret = new Material(shader);
						_charaMaterialDictionary[nextShaderType] = ret;
					}
				}
			}
			else
			{
				// The name is listed but has no variant for this flag value, so the normal
				// material is cached for that key.
				ret = _normalMaterial;
				_charaMaterialDictionary[nextShaderType] = _normalMaterial;
			}
			if (ret == null)
			{
				ret = _normalMaterial;
			}
			return ret;
		}
		return _normalMaterial;
	}

	// 追加に使うシェーダー追加
	private bool addShaderType(eShaderFlag flag)
	{
		var ret = addShaderType(flag, _renderer);
		return ret;
	}

	// 追加に使うシェーダー追加
	private bool addShaderType(eShaderFlag flag, Renderer render)
	{
		// ORs in the flag and acts only when the flag set actually changed. Properties from
		// render's current material are copied into the target first, so colors and textures carry
		// over. Returns true only when the renderer's material was replaced.
		bool ret = false;
		var oldShaderType = _charaShaderType;
		_charaShaderType |= flag;
		if (oldShaderType != _charaShaderType)
		{
			var mat = getCharaMaterial();
			if (mat != null)
			{
				if (_renderer.material != mat)
				{
					if (render != null)
					{
						mat.CopyPropertiesFromMaterial(render.material);
					}
					_renderer.material = mat;
					ret = true;
				}
			}
		}
		return ret;
	}

	// 追加に使うシェーダー削除
	private bool removeShaderType(eShaderFlag flag)
	{
		var ret = removeShaderType(flag, _renderer);
		return ret;
	}

	// 追加に使うシェーダー削除
	private bool removeShaderType(eShaderFlag flag, Renderer render)
	{
		bool ret = false;
		var oldShaderType = _charaShaderType;
		// Clears the bits. Since kTransparence is the only flag, removing it returns to kNormal
		// and so to the _normalMaterial captured in Awake.
		_charaShaderType &= ~flag;
		if (oldShaderType != _charaShaderType)
		{
			var mat = getCharaMaterial();
			if (mat != null)
			{
				if (_renderer.material != mat)
				{
					if (render != null)
					{
						mat.CopyPropertiesFromMaterial(render.material);
					}
					_renderer.material = mat;
					ret = true;
				}
			}
		}
		return ret;
	}

	// 追加に使うシェーダー固定化
	private bool setShaderType(eShaderFlag flag)
	{
		var ret = setShaderType(flag, _renderer);
		return ret;
	}

	// 追加に使うシェーダー固定化
	private bool setShaderType(eShaderFlag flag, Renderer render)
	{
		bool ret = false;
		var oldShaderType = _charaShaderType;
		// Replaces the whole flag set. toMaterial uses this to match another instance, passing
		// that instance's renderer as the property source.
		_charaShaderType = flag;
		if (oldShaderType != _charaShaderType)
		{
			var mat = getCharaMaterial();
			if (mat != null)
			{
				if (_renderer.material != mat)
				{
					if (render != null)
					{
						mat.CopyPropertiesFromMaterial(render.material);
					}
					_renderer.material = mat;
					ret = true;
				}
			}
		}
		return ret;
	}
	
	public void Awake()
	{
		_myTransform = transform;
		// Needs a SkinnedMeshRenderer on this object or a child, because the following lines
		// dereference it.
		_renderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		_rendererMaterials = _renderer.materials;
		// 半透明に使うためのマテリアル
		_normalMaterial = _renderer.material;
		_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;	// 影投げません
		_renderer.receiveShadows = false;	// 影受けません
		_renderer.useLightProbes = false;
		_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

		// Example: a height of 2.4 gives radius 1.2, scale max(1/1.4, 0.5) = 0.714, and a new
		// radius of min(0.857, 1.3) = 0.857. A radius of 3 hits both clamps: scale 0.5, then 1.3.
		_orgBoundRadius = _renderer.bounds.size.y * 0.5f;
		_newBoundRadius = _orgBoundRadius;
		if(_orgBoundRadius > 0.8f)
		{
			float boundScale = Mathf.Max(1.0f / (1.0f + (_orgBoundRadius - 0.8f)), 0.5f);
			_newBoundRadius = Mathf.Min(_orgBoundRadius * boundScale, 1.3f);
		}

		_baseColor = Color.white;
		_blendRate = 1.0f;

		_matMode = eMatMode.None;
		
		_isVisible = true;
		_visibleTimer = 0.0f;
		_bTransVisible = false;
		
		_isBlink = false;
		_isBlink2 = false;

		_ShakeMode = eShakeMode.None;
		// Rest position that shake offsets are added to. Shakes always write absolute positions
		// from this value.
		_ShakeDefPos = cachedTransform.localPosition;

		if (cachedTransform.parent != null)
		{
			// Without a parent CharaBehavior, CheckMatMode always yields None and the translucent
			// alpha stays at 0.4.
			_myBehavior = cachedTransform.parent.GetComponent<CharaBehavior>();
		}
		if (_myBehavior != null && _myBehavior._type == eCharaType.ENEMY)
		{
			_visibleTransAlpha = 0.1f;
		}

		// 追加に使うシェーダー格納ディクショナリ生成
		_charaMaterialDictionary = new Dictionary<int, Material>();
	}

	public Material setShader(Shader sd) {
		// Changes the shader of the current material in place, bypassing the _charaShaderType
		// bookkeeping.
		_renderer.material.shader = sd;
		return _renderer.material;
	}

	public void resetCharaMaterial()
	{
		// Restores timers and modes to their defaults. The shader flags and the assigned material
		// are left as they are.
		_baseColor = Color.white;
		_blendRate = 1.0f;

		_matMode = eMatMode.None;
		_modeCount = 0.0f;

		_dmgCount = 0.0f;
		_dmgCountMax = 0.0f;
		_dmgPoison = false;

		_isVisible = true;
		_renderer.enabled = true;
		_visibleTimer = 0.0f;
		_bTransVisible = false;
		
		_isBlink = false;
		_blinkTimer = 0.0f;
		
		_isBlink2 = false;
		_blink2Timer = 0.0f;

		_ShakeMode = eShakeMode.None;
		_ShakeCount = 0.0f;
		_ShakeCountMax = 0.0f;
		_ShakeScale = 1.0f;
		_ShakeDefPos = cachedTransform.localPosition;
		// A ground-supplied character color becomes the base when available. Otherwise the white
		// just set is reapplied, scaled by the reset rate of 1.
		if(GroundManager.Get())
		{
			SetBaseColor(GroundManager.Get().GetCharaColor());
		}
		else
		{
			SetBaseColor(_baseColor);
		}
	}

	public void Start()
	{
		// Runs after every Awake, so the ground color can replace the white set there.
		if(GroundManager.Get())
		{
			SetBaseColor(GroundManager.Get().GetCharaColor());
		}
	}

	public void OnDestroy()
	{
		// 参照をすべて削除
		_myTransform = null;
		_renderer = null;
		_myBehavior = null;
		_normalMaterial = null;
		_invisibleMaterial = null;
		_charaMaterialDictionary = null;
	}

	public void InitDirection(eCharaType type)
	{
		// Setting both values to the same number means Update applies no turning animation.
		_DirectionTarget = _DirectionCurrent = (type == eCharaType.ENEMY) ? 1.0f : 0.0f;
	}

	public void Update()
	{
		// Step order matters: status tint, then damage blend, facing, shake, blink, and visibility
		// blink. The add color is written once at the end, so blink overrides any status tint in
		// the same frame.
		bool bChangeColor = false;
		Color addColor = Color.black;

		// Heal is not preempted by CheckMatMode until its one-second pulse returns the mode to
		// None.
		if(_matMode != eMatMode.Heal)
		{
			eMatMode mode = CheckMatMode();
			if(_matMode != mode)
			{
				// On a mode change, the add color is cleared to black and the blend resets to the
				// base color scaled by _blendRate.
				_matMode = mode;
				bChangeColor = true;
				addColor = Color.black;
				SetBlendColor(_baseColor);
				
				_modeCount = 0.0f;
			}
		}

		switch(_matMode)
		{
		case eMatMode.ParamUp:
			float cycle = 0.7f;
			_modeCount += Time.deltaTime;
			if(_modeCount > cycle)
			{
				// Taking the modulo keeps the phase when a long frame overshoots the cycle.
				_modeCount %= cycle;
			}
			bChangeColor = true;
			// The sine rises 0→1→0 every 0.7 seconds. At 0.35 seconds the add color is (0.4, 0.35,
			// 0, 0.5).
			addColor = new Color(0.8f,0.7f,0.0f,1.0f) * 0.5f * Mathf.Sin(Mathf.PI * _modeCount / cycle);
			break;
		case eMatMode.Stop:
			bChangeColor = true;
			addColor = Color.white * 0.5f;
			break;
		case eMatMode.Heal:
			_modeCount += Time.deltaTime;
			// A single green pulse peaking at 0.5 after half a second. The mode then drops to
			// None, so CheckMatMode resumes next frame.
			if(_modeCount < 1.0f)
			{
				float shine = Mathf.Sin(Mathf.PI * _modeCount);
				bChangeColor = true;
				addColor = shine * Color.green * 0.5f;
			}
			else
			{
				_matMode = eMatMode.None;
				bChangeColor = true;
				addColor = Color.black;
			}
			break;
		case eMatMode.SteelGuard:
			bChangeColor = true;
			addColor = Color.cyan;
			break;
		}

		if(_dmgCount > 0.0f)
		{
			_dmgCount -= Time.deltaTime;
			if(_dmgCount > 0.0f)
			{
				// The ratio is clamped at 1 while the count is above 0.3. At a count of 0.15, lerp
				// is 0.5, giving half flash color plus half base times _blendRate. ignoreRate
				// stops the rate being applied twice.
				float lerp = Mathf.Min(1.0f,_dmgCount / _dmgCountMax);
				if(_dmgPoison)
				{
					SetBlendColor(new Color(1f,0f,1f,1.0f) * lerp + _baseColor * (1.0f - lerp) * _blendRate,true);
				}
				else
				{
					SetBlendColor(Color.red * lerp + _baseColor * (1.0f - lerp) * _blendRate,true);
				}
			}
			else
			{
				SetBlendColor(_baseColor);
			}
		}

		// The rotation is rebuilt from identity: camera pitch, an extra 45° on X, then a yaw from
		// 135° (value 0) to 225° (value 1). It is only rebuilt while the gap exceeds 0.1, so it
		// settles within 9° of the target yaw.
		if(Mathf.Abs(_DirectionCurrent-_DirectionTarget) > 0.1f)
		{
			_DirectionCurrent += (_DirectionTarget - _DirectionCurrent) * _DirectionSpeed;
			cachedTransform.rotation = Quaternion.identity;
			Quaternion ang = CameraManager.getForwardRotationFromBasicCamera();
			cachedTransform.Rotate(Vector3.right,ang.eulerAngles.x);
			cachedTransform.Rotate(new Vector3(45.0f,0,0));
			cachedTransform.Rotate(new Vector3(0,135.0f+90.0f*_DirectionCurrent,0));
		}

		switch(_ShakeMode)
		{
		case eShakeMode.OneShot:
			_ShakeCount -= Time.deltaTime;
			if(_ShakeCount > 0.0f)
			{
				var pos = _ShakeDefPos;
				// Amplitude falls linearly with remaining time. At half time with scale 1, the
				// offset stays within 0.05 × 1.02. Both sines use the remaining time as their
				// phase.
				float lerp = _ShakeCount / _ShakeCountMax;
				float mVolume = SHAKE_DEFAULT_VOLUME * _ShakeScale;
				var mFrequency = SHAKE_LOW_FREQ;
				var hFrequency = SHAKE_HIGH_FREQ;
				var lBias = SHAKE_LOW_BIAS;
				pos.y += mVolume * lerp * Mathf.Sin(mFrequency * Mathf.Deg2Rad * _ShakeCount);
				pos.y += mVolume * lerp * lBias * Mathf.Sin(hFrequency * Mathf.Deg2Rad * _ShakeCount);
				cachedTransform.localPosition = pos;
			}
			else
			{
				// When time runs out, the position snaps back to rest and the mode clears.
				cachedTransform.localPosition = _ShakeDefPos;
				_ShakeMode = eShakeMode.None;
			}
			break;
		case eShakeMode.OneShotX:
			_ShakeCount -= Time.deltaTime;
			if(_ShakeCount > 0.0f)
			{
				var pos = _ShakeDefPos;
				float lerp = _ShakeCount / _ShakeCountMax;
				float mVolume = SHAKE_DEFAULT_VOLUME * _ShakeScale;
				var mFrequency = SHAKE_LOW_FREQ;
				var hFrequency = SHAKE_HIGH_FREQ;
				var lBias = SHAKE_LOW_BIAS;
				pos.x += mVolume * lerp * Mathf.Sin(mFrequency * Mathf.Deg2Rad * _ShakeCount);
				pos.x += mVolume * lerp * lBias * Mathf.Sin(hFrequency * Mathf.Deg2Rad * _ShakeCount);
				cachedTransform.localPosition = pos;
			}
			else
			{
				cachedTransform.localPosition = _ShakeDefPos;
				_ShakeMode = eShakeMode.None;
			}
			break;
		case eShakeMode.AllTime:
			// The count rises without limit and the amplitude never decays, so only a later
			// SetShake or a reset ends it.
			_ShakeCount += Time.deltaTime;
			var transformPosition = _ShakeDefPos;
			float volume = SHAKE_DEFAULT_VOLUME * _ShakeScale;
			var frequency = SHAKE_LOW_FREQ;
			var highFrequency = SHAKE_HIGH_FREQ;
			var lowBias = SHAKE_LOW_BIAS;
			transformPosition.x += volume * Mathf.Sin(frequency * Mathf.Deg2Rad * _ShakeCount);
			transformPosition.x += volume * lowBias * Mathf.Sin(highFrequency * Mathf.Deg2Rad * _ShakeCount);
			cachedTransform.localPosition = transformPosition;
			break;
		}

		if(_isBlink)
		{
			float blinkCycle = 0.5f;
			_blinkTimer += Time.deltaTime;
			if(_blinkTimer > blinkCycle)
			{
				_blinkTimer %= blinkCycle;
			}
			
			// A white pulse peaking at 0.3 every half second, replacing any status add color.
			float shine = Mathf.Sin(_blinkTimer / blinkCycle * Mathf.PI);
			bChangeColor = true;
			addColor = Color.white * 0.3f * shine;
		}

		if(_isBlink2)
		{
			float blinkCycle = 0.15f;
			_blink2Timer += Time.deltaTime;
			if(_blink2Timer > blinkCycle)
			{
				_blink2Timer %= blinkCycle;
				// Toggles the renderer every 0.15 seconds. This takes priority over visibility
				// blinking, which lives in the else branch and shares _blink2Timer.
				_renderer.enabled = !_renderer.enabled;
			}
		} else {
			if (_visibleTimer > 0.0f) {
				// 出現時と消失時のシェーダー変更などのブリンク時間
				float blinkCycle = 0.15f;
				_visibleTimer -= Time.deltaTime;
				_blink2Timer += Time.deltaTime;
				// The translucent path keeps the renderer enabled and alternates the outline alpha
				// between _visibleTransAlpha and 1. At the end, a visible character returns to the
				// normal shader, while a hidden one stays translucent at low alpha.
				if (_bTransVisible) {
					// 透明用処理
					if (_visibleTimer <= 0.0f) {
						// 透明用処理終了
						_renderer.enabled = true;
						if (_isVisible) {
							changeInvisibleShader(true);
						}
						else
						{
							// 真っ黒で消える対策
							var baseMat = _renderer.material;
							setInvisibleAlpha(baseMat, _visibleTransAlpha);
						}
					}
					else if (_blink2Timer > blinkCycle)
					{
						_blink2Timer %= blinkCycle;
						// 透明用処理動作中
						// 点滅させたい場合
						++_visibleTransCount;
						var mat = _renderer.material;

						if (_visibleTransCount % 2 == 0) {
							setInvisibleAlpha(mat, _visibleTransAlpha);
						} else {
							setInvisibleAlpha(mat, 1f);
						}
					}
				}
				else
				{

					// Over the one-second window, the renderer toggles about six times, then
					// settles on _isVisible.
					if (_visibleTimer <= 0.0f) {
						_renderer.enabled = _isVisible;
					}
					else if (_blink2Timer > blinkCycle)
					{
						_blink2Timer %= blinkCycle;
						_renderer.enabled = !_renderer.enabled;
					}
				}
			}
		}
		if(bChangeColor)
		{
			SetAddColor(addColor);
		}
	}

	/**
	 * 透明シェーダーの切り替え
	 * @param bool enable
	 */
	private void changeInvisibleShader(bool enable)
	{
		if (enable)
		{
			// Switches back to the kNormal material, restores full alpha and reapplies the
			// remembered colors to the now-active material.
			removeShaderType(eShaderFlag.kTransparence);
			setInvisibleAlpha(_renderer.material, 1.0f);

			innerSetBlendColor(_nowBlendColor);
			innerSetAddColor(_nowAddColor);
		}
		else
		{
			if (_invisibleMaterial == null)
			{
				// 透明シェーダーインスタンス化
				Shader invisibleShader = Shader.Find("Batista/Outline_Trans");
				_invisibleMaterial = new Material(invisibleShader);
				// マテリアルコピー
				_invisibleMaterial.CopyPropertiesFromMaterial(_normalMaterial);
			}

			// The translucent material comes from getCharaMaterial under kTransparence; the
			// lowered alpha is then set on it.
			addShaderType(eShaderFlag.kTransparence);
			setInvisibleAlpha(_renderer.material, _visibleTransAlpha);
			innerSetBlendColor(_nowBlendColor);
			innerSetAddColor(_nowAddColor);
		}
	}

	/**
	 * 透明シェーダーのアルファセット
	 * @param Material mat
	 * @param float alpha
	 */
	private void setInvisibleAlpha(Material mat, float alpha)
	{
		// Only the alpha of _OutlineColor changes; its RGB is kept.
		var setColor = mat.GetColor("_OutlineColor");
		setColor.a = alpha;
		mat.SetColor("_OutlineColor", setColor);
	}

	private eMatMode CheckMatMode()
	{
		// Priority is SteelGuard over Stop over ParamUp. Outside the Battle sequence, the result
		// is always None.
		eMatMode ret = eMatMode.None;
		if(_myBehavior != null)
		{
			if(BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle)
			{
				CharaStatus status = _myBehavior._charaStatus;
				if(status.isSteelGuard())
				{
					ret = eMatMode.SteelGuard;
				}
				else if(status.isStop())
				{
					ret = eMatMode.Stop;
				}
				else if(_myBehavior._param.isAbilityAttackPowerUp() ||
				   _myBehavior._param.isAbilityDefencePowerUp() ||
				   _myBehavior._param.chainStoryAtk > 1.0f ||
				   status.GetSupportAttack() > 1.0f ||
				   status.GetSupportGuard() > 0 ||
				   status.GetSupportRegist() != 0 ||
				   status.GetShieldRegist() != 0 ||
				   status.GetSupportFlag() != 0 ||
				   _myBehavior._param.isBattleConditionUp() ||
				   status.GetSupportAttackNormal2() > 1.0f ||
				   status.GetSupportAttackSkill2() > 1.0f ||
				   status.GetSupportGuard2() < 1.0f ||
				   status.GetSupportFlag2() != 0
				  )
				{
					ret = eMatMode.ParamUp;
				}
			}
		}
		return ret;
	}

	public void SetBaseColor(Color col)
	{
		_baseColor = col;
		// The blend color is scaled by _blendRate on all four channels. White at rate 0.5 gives
		// (0.5, 0.5, 0.5, 0.5).
		SetBlendColor(col);
	}

	public void SetBlendColor(Color col)
	{
		SetBlendColor(col,false);
	}

	public void SetBlendColor(Color col,bool ignoreRate)
	{
		_nowBlendColor = col * (ignoreRate ? 1.0f : _blendRate);
		innerSetBlendColor(_nowBlendColor);
	}

	private void innerSetBlendColor(Color col)
	{
		// After a shader swap, renderer.material is a different instance from those in the array,
		// so both are written.
		foreach(Material curMat in _rendererMaterials)
		{
			curMat.color = col;
		}

		// プロパティの変更は「materialを合成で作成したインスタンス」に行う
		if (_renderer.material != null)
		{
			_renderer.material.color = col;
		}
	}

	public void SetAddColor(Color col)
	{
		_nowAddColor = col;
		innerSetAddColor(_nowAddColor);
	}

	private void innerSetAddColor(Color col)
	{
		foreach(Material curMat in _rendererMaterials)
		{
			curMat.SetColor("_AddColor",col);
		}

		// プロパティの変更は「materialを合成で作成したインスタンス」に行う
		if (_renderer.material != null)
		{
			_renderer.material.SetColor("_AddColor",col);
		}
	}

	public void SetDamage(bool isPoison)
	{
		// Each call restarts the flash from full strength.
		_dmgCountMax = 0.3f;
		_dmgCount = 0.4f;
		_dmgPoison = isPoison;
	}

	public void SetShake(eShakeMode mode,float time,float scale)
	{
		// AllTime keeps _ShakeCount, so its phase continues. None stops further offsets, and the
		// last applied position stays.
		_ShakeMode = mode;
		switch(mode)
		{
		case eShakeMode.OneShot:
		case eShakeMode.OneShotX:
			_ShakeCount = _ShakeCountMax = time;
			_ShakeScale = scale;
			break;
		case eShakeMode.AllTime:
			_ShakeScale = scale;
			break;
		}
	}

	public eShakeMode GetShakeMode()
	{
		return _ShakeMode;
	}

	public void SetHeal()
	{
		// Forcing Heal skips the mode-change reset in Update, so the blend color is left as it is.
		_matMode = eMatMode.Heal;
		_modeCount = 0.0f;
	}

	public void SetVisible(bool flag)
	{
		// Repeated calls with the same flag are ignored. The renderer is set to the final state at
		// once, and Update blinks it for one second before settling. Leaving translucent mode
		// restores the normal shader.
		if(_isVisible != flag)
		{
			_renderer.enabled = flag;
			_isVisible = flag;
			_visibleTimer = 1.0f;
			_visibleTimerStart = _visibleTimer;
			if (flag && _bTransVisible)
			{
				changeInvisibleShader(true);
			}
			_bTransVisible = false;
		}
	}

	public void SetVisibleTrans(bool flag)
	{
		// The renderer is not toggled here. Hiding switches to the translucent shader immediately,
		// and Update blinks the alpha for one second.
		if(_isVisible != flag)
		{
			_isVisible = flag;
			_visibleTimer = 1.0f;
			_visibleTimerStart = _visibleTimer;

			_visibleTransCount = 0;

			_bTransVisible = true;

			// 半透明表示は特別
			if (!_isVisible)
			{
				changeInvisibleShader(false);
			}
		}
	}

	public void SetVisibleForce(bool flag)
	{
		if(_isVisible != flag)
		{
			_renderer.enabled = flag;
			_isVisible = flag;
			// A zero timer means no blink window follows.
			_visibleTimer = 0;
			_visibleTimerStart = _visibleTimer;
			if (flag && _bTransVisible)
			{
				changeInvisibleShader(true);
			}
			_bTransVisible = false;
		}
	}

	public void SetDirection(eCharaType type)
	{
		_DirectionTarget = (type == eCharaType.ENEMY) ? 1.0f : 0.0f;
	}

	public eCharaType GetDirection()
	{
		// Reads the target value, so a turn still in progress already reports its destination.
		return (_DirectionTarget > 0.5f) ? eCharaType.ENEMY : eCharaType.PLAYER;
	}

	public void SetBlink(bool enable)
	{
		_isBlink = enable;
		if(_isBlink)
		{
			_blinkTimer = 0.0f;
		}
		else
		{
			SetAddColor(Color.black);
		}
	}

	public void SetBlink2(bool enable)
	{
		_isBlink2 = enable;
		if(_isBlink2)
		{
			_blink2Timer = 0.0f;
		}
		else
		{
			// Turning blink off restores the renderer to the current visibility.
			_renderer.enabled = _isVisible;
		}
	}

	public void SetBlendRate(float rate)
	{
		_blendRate = rate;
		SetBlendColor(_baseColor);
	}

	public float GetBoundsRadius()
	{
		return _newBoundRadius;
	}

	public float GetOrgBoundsRadius()
	{
		return _orgBoundRadius;
	}
	// 設定をコピーする
	public void toMaterial(CharaMaterial chara_mat){
		// Copies this instance's timers and modes onto chara_mat so it continues the same effects
		// mid-flight.
		chara_mat._DirectionTarget   = this._DirectionTarget;
		chara_mat.DirectionSpeed     = this._DirectionSpeed;
		chara_mat._isVisible         = this._isVisible;
		chara_mat._bTransVisible     = this._bTransVisible;
		chara_mat._visibleTimer      = this._visibleTimer;
		chara_mat._visibleTimerStart = this._visibleTimerStart;
		chara_mat._bTransVisible     = this._bTransVisible;
		chara_mat._visibleTimer      = this._visibleTimer;
		chara_mat._renderer.enabled  = this._renderer.enabled;
		chara_mat._isBlink           = this._isBlink;
		chara_mat._blinkTimer        = this._blinkTimer;
		chara_mat._isBlink2          = this._isBlink2;
		chara_mat._blink2Timer       = this._blink2Timer;

		if (chara_mat._renderer != null && chara_mat._renderer.material != null) {
			// The target keeps its own main texture, offset and scale. It switches to this
			// instance's shader flags and copies every other property from this renderer's
			// material.
			var matcopy = chara_mat._renderer.material;
			var bkupTexture = matcopy.mainTexture;
			var bkupTextureOffset = matcopy.mainTextureOffset;
			var bkupTextureScale = matcopy.mainTextureScale;
			// 追加に使うシェーダー固定化
			chara_mat.setShaderType(this._charaShaderType, this._renderer);
			chara_mat._renderer.material.CopyPropertiesFromMaterial(_renderer.material);
			chara_mat._renderer.material.mainTexture = bkupTexture;
			chara_mat._renderer.material.mainTextureOffset = bkupTextureOffset;
			chara_mat._renderer.material.mainTextureScale = bkupTextureScale;
		}

		// SetBaseColor still uses the target's old _blendRate, which is copied last. The exact
		// blend and add colors are therefore written afterwards to overwrite it.
		chara_mat.SetBaseColor(this._baseColor);

		chara_mat._nowBlendColor = this._nowBlendColor;
		chara_mat.innerSetBlendColor(this._nowBlendColor);
		chara_mat._nowAddColor = this._nowAddColor;
		chara_mat.innerSetAddColor(this._nowAddColor);

		chara_mat._dmgCount          = this._dmgCount;
		chara_mat._dmgCountMax       = this._dmgCountMax;
		chara_mat._dmgPoison         = this._dmgPoison;

		chara_mat._matMode           = this._matMode;
		chara_mat._modeCount         = this._modeCount;

		chara_mat._ShakeMode         = this._ShakeMode;
		chara_mat._ShakeCount        = this._ShakeCount;
		chara_mat._ShakeCountMax     = this._ShakeCountMax;
		chara_mat._ShakeScale        = this._ShakeScale;

		chara_mat._blendRate         = this._blendRate;
	}
}
