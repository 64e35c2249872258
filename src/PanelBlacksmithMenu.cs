/*
 * The blacksmith menu sub-panel. It moves its message under the parent's tweener and lets the
 * weapon-creation and material-search choices through only when the tween is idle and no choice
 * has been made. Weapon creation also needs the card count to be within the cap.
 */
using UnityEngine;

//武器製作
//素材探し
public class PanelBlacksmithMenu : MonoBehaviour {
	
	public GameObject _nullMessage;
	
	private bool 	_isDecide;
	private bool	_isInfoOpen;

	//全軍突撃のログ(直近の異常値を記録)
	public static string _playerPrefs = "MenuTotalWarExpered";
	//全軍突撃のログ(IDを記録)
	public static string _playerPrefs2 = "MenuTotalWarID";

	private PanelBlacksmith _parent;
	public PanelBlacksmith Parent {
		get {
			return _parent;
		}
		set {
			_parent = value;
		}
	}
	
	//2Dテクスチャ
	private enum AssetBundleType{
		Banner = 0,

		Max,
	}

	public void Initialize() {

		// Once reparented, the message is no longer a child, so OnDestroy destroys it explicitly.
		_nullMessage.transform.parent = _parent._tweener.cachedTransform;
		_parent.OpenMessage ();
	}

	// Use this for initialization
	void Start () {
		_isInfoOpen = false;
		_isDecide = false;
	}
	
	// Update is called once per frame
	void Update () {
	}
    
    void OnDestroy()
    {
        //コルーチンが止まってない
        StopCoroutine("LoadAssetBundle");
		Destroy (_nullMessage);
		_nullMessage = null;
    }

    public bool CheckCardNum()
    {
        int have_num = DataManager.user.player.card.Length;
        int have_max = DataManager.user.player.cardMax;
        // Over the cap, CommonStatusCheck on this object shows the warning and the choice is
        // refused.
        if(have_num > have_max)
        {
            CommonStatusCheck common_status_check = gameObject.GetComponent<CommonStatusCheck>();
            common_status_check.SetCardNumOverWarning();
            return false;
        }
        return true;
    }


	public void SetActiveMessage(){
		_nullMessage.SetActive (true);
	}
	
	public void SetInactiveMessage(){
		_nullMessage.SetActive(false);
	}
	
	public void OnTapCreateWeapon() {
		if (_parent.isMessagePlay ()) {
			return;
		}

        //所持カード数オーバーしてたら進化画面に映らない
        if (!CheckCardNum())
        {
            return;
        }

		if(_isDecide) {
			return;
		}
		// Set once and never reset here; this panel is destroyed and rebuilt on the next return to
		// the menu.
		_isDecide = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The state change runs inside the fade transition's callback.
		SequenceManager.StartTransition(TransitionType.Fade,() => {
			_parent.ChangeSequence(PanelBlacksmith.SequenceType.CreateWeapon);
		});
	}

	public void OnTapSearchMaterial() {
		
		if (_parent.isMessagePlay ()) {
			return;
		}

		if(_isDecide) {
			return;
		}
		_isDecide = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_parent.ChangeSequence(PanelBlacksmith.SequenceType.SearchMaterial);
	}
}
