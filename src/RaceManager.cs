/*
 * Runs a per-racer betting dialog and holds per-racer race data. BetDialog opens through
 * dispInitialize and applies plus and minus steps through CasinoRaceManager. It then re-reads the
 * racer's bet and the coin total to refresh its labels and buttons. Holding a button repeats the
 * step at increasing speed until release or until the button disables itself. The dialog closes on
 * a tap or the Android back key. RaceCharacter derives fixed type bytes from an MD5 hash of the
 * racer's name and mirrors a nonzero bet onto its behavior.
 */
using UnityEngine;
using System.Security.Cryptography;

public class BetDialog : MonoBehaviour
{
	public CasinoRaceManager _casinoManager;
	public RaceInterfaceCtrl _raceInterfaceCtrl;

	public UIButton		_Plus;
	public UIButton		_Minus;
	public UILabel		_betNum;
	public UILabel		_allCoin;
	public OddsPanel	_localOdds;

	private bool _bOpen			= false;

	private bool _bOnPlus		= false;
	private bool _bOnMinus		= false;

	private RaceCharacter _racer = null;
	private OddsPanel	 _panel = null;

	private int _betMin;
	private int _betMax;

	private int _repeatIndex = 0;
	private float _fRepeatTimeCount = 0.0f;
	private int _nRepeatInputCount = 0;

	/// <summary>
	/// Holding a button fires twice 0.4 seconds apart, then five times at 0.15 seconds, then ten
	/// times at 0.04 seconds. After that it repeats every 0.02 seconds until release.
	/// </summary>
	private cKeyRepeat[] _repeatDataArray =
	{
		new cKeyRepeat(){_gap = 0.4f, _count = 2},
		new cKeyRepeat(){_gap = 0.15f, _count = 5},
		new cKeyRepeat(){_gap = 0.04f, _count = 10},
		new cKeyRepeat(){_gap = 0.02f, _count = 20}
	};


	private GameObject _cacheGameObject;
	private Transform _cacheTransform;

	public GameObject cacheGameObject {
		get {
			if( _cacheGameObject == null) {
				_cacheGameObject = gameObject;
			}
			return _cacheGameObject;
		}
	}

	public Transform cacheTransform {
		get {
			if( _cacheTransform == null) {
				_cacheTransform = transform;
			}
			return _cacheTransform;
		}
	}


	public void Update ()
	{
		if (_bOpen == false)  return;

        cKeyRepeat repeat = _repeatDataArray[_repeatIndex];
		
		_fRepeatTimeCount += Time.deltaTime;
		
		// The press handlers prime the counter to the first gap, so the first step fires on the
		// very next frame.
		if( _fRepeatTimeCount >= repeat._gap)
		{
			_fRepeatTimeCount = 0.0f;
			_nRepeatInputCount ++;

			// Advancing uses the stage read before the increment. The last stage never advances.
			if( _nRepeatInputCount >= repeat._count && _repeatIndex < _repeatDataArray.Length-1)
			{
				_repeatIndex ++;
				_nRepeatInputCount = 0;
			}
			
			if( _bOnPlus)
			{
				OnPlus();

				// Ends the repeat once the step reaches a limit that checkButonEnable disabled the
				// button for.
				if( _Plus.isEnabled == false) {
					OnPlusRelease();
				}
			}
			 else if( _bOnMinus)
			{
				OnMinus();
				if (_Minus.isEnabled == false) {
					OnMinusRelease();
				}
			}
		}

        // The Android back key closes the dialog the same way a tap does.
        if(SequenceManager.IsAndroidBack())
        {
            OnTapExec();
            SequenceManager.SetAndroidBack(false);
        }
	}
	

    public void dispInitialize(OddsPanel op, RaceCharacter racer, int betMin, int betMax)
	{
		// A second open while already showing is ignored, leaving the current racer in place.
		if (_bOpen) {
			return;
		}
		_bOpen = true;

		cacheGameObject.SetActive(true);

		_racer = racer;
		_panel = op;
		_betMin = betMin;
		_betMax = betMax;

		int betCoin = _racer.betNum;
		int allCoin = _casinoManager.dispCoinNum;

		setCoinNum(betCoin, allCoin);

		{
			_localOdds.setLane( _racer._laneNum);
			_localOdds.setName( _racer.racerName);
			_localOdds.setOdds(_racer._oddsNum);
			_localOdds.setReview(_racer._comment);
            _localOdds.setForecast(_racer._forecast);
            // Reuses the racer image from the panel that opened the dialog.
            _localOdds._texture.mainTexture = op._texture.mainTexture;
		}
	}
	
	private void OnPlus()
	{
		// The casino manager owns the bet change. The dialog then re-reads betNum and dispCoinNum
		// instead of computing them itself.
		_casinoManager.OnPlus( _panel, _racer._laneNum);
		
		int betCoin = _racer.betNum;
		int allCoin = _casinoManager.dispCoinNum;
		
		setCoinNum(betCoin, allCoin);
	}


	private void OnMinus()
	{
		_casinoManager.OnMinus( _panel, _racer._laneNum);
		
		int betCoin = _racer.betNum;
		int allCoin = _casinoManager.dispCoinNum;

		setCoinNum(betCoin, allCoin);
	}
	
	private void OnPlusPress()
	{
		if (_bOpen == false)  return;

		_bOnPlus = true;
		_repeatIndex = 0;
		_nRepeatInputCount = 0;
		_fRepeatTimeCount = _repeatDataArray[_repeatIndex]._gap;
	}

	private void OnPlusRelease()
	{
		if (_bOpen == false)  return;

		_bOnPlus = false;
		_repeatIndex = 0;
		_nRepeatInputCount = 0;
		_fRepeatTimeCount = 0.0f;
	}

	private void OnMinusPress()
	{
		if (_bOpen == false)  return;

		_bOnMinus = true;
		_repeatIndex = 0;
		_nRepeatInputCount = 0;
		_fRepeatTimeCount = _repeatDataArray[_repeatIndex]._gap;
	}
	
	private void OnMinusRelease()
	{
		if (_bOpen == false)  return;

		_bOnMinus = false;
		_repeatIndex = 0;
		_nRepeatInputCount = 0;
		_fRepeatTimeCount = 0.0f;
	}

	private void setCoinNum(int bet_coin, int all_coin)
	{
		// Clamps only the shown numbers, and the clamped values also drive the button checks.
		if( bet_coin > 999999) bet_coin = 999999;
		_betNum.text =  bet_coin.ToString() + "/" + _betMax.ToString();
		if( all_coin > 9999999) all_coin = 9999999;
		_allCoin.text =  all_coin.ToString();

		checkButonEnable(bet_coin, all_coin); 
	}

	private void checkButonEnable(int bet_coin, int all_coin) 
	{
		// Plus is disabled at the per-racer cap or when the coins left are below the minimum bet.
		// Example with _betMin 10 and _betMax 100: a bet of 100 or a coin total of 5 disables
		// Plus.
		if (bet_coin >= _betMax || all_coin < _betMin) {
			if (_Plus.isEnabled) _Plus.isEnabled = false;
		} else {
			if (!_Plus.isEnabled) _Plus.isEnabled = true;
		}

		if (bet_coin <= 0) {
			if (_Minus.isEnabled) _Minus.isEnabled = false;
		} else {
			if (!_Minus.isEnabled) _Minus.isEnabled = true;
		}
	}

	private void OnTapExec()
	{
		if (_bOpen == false) return;

        // Clears the racer, panel and held-button state, so a later dispInitialize starts fresh.
        _racer = null;
        _panel = null;

        _bOnPlus = false;
        _bOnMinus = false;
        _bOpen = false;

		_casinoManager.releaseBetButton();

		cacheGameObject.SetActive(false);

		SoundManager.GetSePlayer().PlaySE("SE_FIX");

	}

	/// <summary>
	/// One repeat stage: seconds between steps, and steps before moving to the next stage.
	/// </summary>
	private class cKeyRepeat
	{
		public float _gap;
		public int _count;
	}
}

// 走者の見た目の種類のデーター群
public class CharaFaceCustomParameter
{
    public Vector4              _range        = Vector3.zero;
    /// <summary>
    /// Defaults to unit scale and zero offset.
    /// </summary>
    public Vector4              _scaleoffset  = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);
}

// 走者の情報クラス
public class RaceCharacter
{
    // レーン番号
    public int _laneNum;

    // 強さ指標
    public int _baseFig;

    // 走者コンディション情報
    public MonstersCondition _baseConditin;

    public float _totalTime;

    // キャラクターのID
    public int _cid;
    
    /// <summary>
    /// Starts at 1 and is recomputed from the name hash by the racerName setter.
    /// </summary>
    public int _prostration = 1;

    // 走者名
    private string _racerName;

    // 走者の種類
    private int _type;
    /// <summary>
    /// Four bytes derived from the name by makeRacerType.
    /// </summary>
    private byte[] _typeArray;

    // 見た目の種類を決めるのに使う値
    public bool _bFaceRound0;
    public CharaFaceCustomParameter _FaceParam;

    public RaceCharaBehavior _chara;
    public int _rank = -1;
    public int _oddsNum = 0;

    public string _comment;
    public string _forecast = string.Empty;

    // 賭け金総和
    private MemShuffle.ParamS_int _betNum = new MemShuffle.ParamS_int(0);
    
    public string racerName 
    {
        get {
            return _racerName;
        }
        set {
            _racerName = value;
            // Resets derived fields, then rebuilds them from the name. The type bytes are fixed
            // per name, but _bFaceRound0 is rolled with Random on every assignment, so assigning
            // the same name twice can change it.
            _bFaceRound0 = false;
            _prostration = 1;

            // 走者名から種類を決める
            makeRacerType(_racerName, out _type, out _typeArray);
            if (_typeArray != null)
            {
                if (_typeArray.Length >= 2 && _typeArray[1] <= 150)
                {
                    // With byte 1 in 101..150, the flag is set when the roll is below 25 (25 of
                    // 256). With byte 1 at 100 or less, the roll must be below 13 (13 of 256).
                    // Above 150 the flag is never set.
                    int RoleCheck = UnityEngine.Random.Range(0,256);
                    if(_typeArray[1] >100 && RoleCheck < 25)
                    {
                        _bFaceRound0 = true;
                    }
                    else if(RoleCheck < 13)
                    {
                        _bFaceRound0 = true;
                    }
                }

                _prostration = calcType0(_typeArray);
            }
        } 
    }

    // 走者名から種類を決める
    private static int calcType0(byte[] typeArray)
    {
        // Maps byte 2: 240 or more gives 0, 170..189 gives 2, 20..28 gives 3, and anything else
        // keeps 1.
        int type = 1;
        if( typeArray.Length >= 4) 
        {
            byte code = typeArray[2];
            if( code >= 240) 
            {
                type = 0;
            }
            else if( code >= 170 && code < 190) 
            {
                type = 2;
            }
            else if( code >= 20 && code < 29) 
            {
                type = 3;
            }
        }

        return type;
    }
    
	public int RacerType 
    {
        get {
            return _type;
        }
	}

	public byte[] RacerTypeArray 
    {
		get {
			return _typeArray;
		}
	}

	// 走者名から種類を決める
	public static void makeRacerType(string name, out int type, out byte[] type_array) 
    {
        // MD5 yields 16 bytes. The key is their sum (0..4080), and each type byte is the XOR of
        // hash bytes i, i+4, i+8 and i+12. A null name makes GetBytes throw.
        type_array = new byte[4];

        byte[] buf = System.Text.Encoding.UTF8.GetBytes(name);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        byte[] hash = md5.ComputeHash(buf);

        int key = 0;
        for(int i=0; i<hash.Length; ++i)
        {
            key += hash[i];
            type_array[ i % type_array.Length] ^= hash[i];
        }
        md5.Clear();

        type = key;
	}

	public float getMotionSpeed()
	{
		// Example: _baseFig 50 gives 1 + 1.6*0.5 = 1.8.
		float speed = 1.0f + 1.6f * (_baseFig * 0.01f); 
		return speed;
	}

    // 賭け金総和
    public int betNum 
    {
        get {
            return _betNum.Value;
        }

        set {
            _betNum.Value = value;
            // Any nonzero value, negative included, marks the behavior as bet. _chara must be set
            // before assigning.
            if (value == 0) {
                _chara.isBet = false;
            } else {
                _chara.isBet = true;
            }

        }
    }
}
