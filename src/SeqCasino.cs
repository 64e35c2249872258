/*
 * Drives entry into a casino scene as a small state machine. Callers set the static properties
 * first, and Awake starts an additive load of the scene named by CasinoScene. Once the load is
 * done, Update finds the CasinoManager object, passes it the stored quest and roulette parameters,
 * and ends the screen transition when its resources are loaded. When the manager reports the game
 * finished, Update changes to the sequence named by NextSceneName and then idles until it is
 * replaced.
 */
using UnityEngine;

public class SeqCasino : MonoBehaviour {
    private enum CasinoSeq{
        kSceneLoadWait,
        kCasinoResourceLoadWait,
        kCasinoEndWait,
        kNextSceneWait,
    };
   
    private AsyncOperation _sceneLoad;
    private static string _NextSceneName = string.Empty;
    /// <summary>
    /// Both names are reset to empty when the casino ends or this object is destroyed. So
    /// "Roulette" only serves the first entry, and later entries need CasinoScene set again before
    /// Awake.
    /// </summary>
    private static string _CasinoScene = "Roulette";
    private CasinoManager _casinoManager;
    
    // _NextSceneName
    public static string NextSceneName
    {
        set
        {
            _NextSceneName = value;
        }
    }
    
    public static string CasinoScene
    {
        set
        {
            _CasinoScene = value;
        }
    }
    
    //_CasinoSeq
    private CasinoSeq _casinoSeq = CasinoSeq.kSceneLoadWait;
    
    //INIT
    private static int _CasinoType = 0;
    /// <summary>
    /// These values are never reset, so if a later entry skips a setter, Init gets the previous
    /// value.
    /// </summary>
    private static int _RouletteType = 0;
    private static QuestDigest _CurrentQuest = null;
    private static int _HitRewardIdx = 0;
    private static int[] _RoulettePayOut  = null;
    private static int _ValueUpRate = 0;
    private static int[] _ValueUpList = null;
    private static int[] _TableRate = null;
    private static int[] _LimitedNum = null;
    
    public static int CasinoType{
        set{
            _CasinoType = value;
        }
    }
    
    public static int RouletteType{
        set{
            _RouletteType = value;
        }
    }
    
    public static QuestDigest CurrentQuest{
        set{
            _CurrentQuest = value;
        }
    }
    public static int HitRewardIdx{
        set{
            _HitRewardIdx = value;
        }
    }
    public static int[] RoulettePayOut{
        set{
            _RoulettePayOut = value;
        }
    }
    public static int ValueUpRate{
        set{
            _ValueUpRate = value;
        }
    }
    public static int[] ValueUpList{
        set{
            _ValueUpList = value;
        }
    }
    public static int[] TableRate{
        set{
            _TableRate = value;
        }
    }
    public static int[] LimitedNum{
        set{
            _LimitedNum = value;
        }
    }
    
    public void Awake()
	{
        // Reads the static scene name here, so CasinoScene must be set before this component
        // wakes.
        _sceneLoad = Application.LoadLevelAdditiveAsync( _CasinoScene );
        _casinoSeq = CasinoSeq.kSceneLoadWait;        
	}    
    
	public void Start()
	{
	}

	
	public void Update()
	{
		switch(_casinoSeq){
        case( CasinoSeq.kSceneLoadWait ):
            bool isSceneLoadDone = _sceneLoad.isDone;
            if( isSceneLoadDone == true ){
                // The loaded scene must contain an object named exactly CasinoManager.
                GameObject casinoManager = GameObject.Find( "CasinoManager" );
                _casinoManager = casinoManager.GetComponent<CasinoManager>();
                _casinoManager.Init( _CurrentQuest, _CasinoType, _RouletteType, _HitRewardIdx, _RoulettePayOut, _ValueUpRate, _ValueUpList, _TableRate, _LimitedNum );
                _casinoSeq = CasinoSeq.kCasinoResourceLoadWait;
            }
        break;
        case( CasinoSeq.kCasinoResourceLoadWait ):
            // The screen transition ends only after the manager reports its resources loaded.
            if( _casinoManager.isLoadDone() == true ){
                SequenceManager.FinishTransition();
                _casinoSeq = CasinoSeq.kCasinoEndWait;
            }
        break;
        case( CasinoSeq.kCasinoEndWait ):
            bool isCasinoFinish = _casinoManager.isCasinoFinish();            
            if( isCasinoFinish == true ){
                NextScene();
                // The names are cleared by now, so the change is asked for once and this object
                // waits for the next scene to replace it.
                _casinoSeq = CasinoSeq.kNextSceneWait;
                return;
            }
        break;
        
        }
    }
    
    /// <summary>
    /// Asks for the sequence change first and then clears both names, so the name is read before it
    /// is emptied.
    /// </summary>
    private void NextScene()
    {
        SequenceManager.ChangeSequence(_NextSceneName);
        NextSceneName = string.Empty;
        CasinoScene = string.Empty;
    }
    
    /// <summary>
    /// Clears the names on every destruction as well, including an exit before the casino finished.
    /// </summary>
    public void OnDestroy()
    {
        NextSceneName = string.Empty;
        CasinoScene = string.Empty;
    }
}
