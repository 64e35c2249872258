/*
 * Shows one of four party sub-windows (top, rename, reset, copy) and moves between them with
 * tweens. Update runs a small state machine: it requests the shared background texture, polls each
 * frame until it arrives, then calls InitWindow once. InitWindow uses _windowType as an index into
 * both _children and _tweens, so both arrays must follow the WindowType order. To switch windows,
 * setNextScene plays the current window's tween in reverse and sets the next type; the
 * Finish*Tween handlers then call InitWindow when the reverse tween ends. Actions from the
 * sub-windows go to the parent object through SendMessage.
 */
using UnityEngine;

public class PanelPartyMenu : MonoBehaviour
{
    public enum WindowType
    {
        Top,
        Rename,
        Reset,
        Copy,
    }

    public enum PartyMenuState
    {
        LoadRequest,
        LoadWait,
        Init,
        Update,
    }

    /// <summary>
    /// Indexed by (int)WindowType, so element 0 must be the top window, 1 rename, 2 reset, 3 copy;
    /// _tweens uses the same order.
    /// </summary>
    public GameObject[] _children;
    public UITweener[] _tweens;
    public UITexture _textureBG;

    private int _partyIndex;
    private PartyMenuState _state;
    private PartyManager _partyManager;
    private WindowType _windowType;
    private GameObject _parentObj;
    private PanelPartyList _partyList;

    private PartyMenuTop _menuTop;
    private PartyMenuRename _menuRename;
    private PartyMenuReset _menuReset;
    private PartyMenuCopy _menuCopy;

    /// <summary>
    /// Entries follow the same order as WindowType.
    /// </summary>
    public string[] WindowName =
    {
        "PartyMenuTop",
        "PartyMenuRename",
        "PartyMenuReset",
        "PartyMenuCopy",
    };

    public static readonly string _jobPanelDefault = "main_gui_HelperJobPlate_White";

    /// <summary>
    /// Both job tables have six entries and end with null, so a lookup at the last slot gives no
    /// sprite name.
    /// </summary>
    public static readonly string[] _jobPanelTable =
    {
        "main_gui_HelperJobPlate_Red",
        "main_gui_HelperJobPlate_Yellow",
        "main_gui_HelperJobPlate_Purple",
        "main_gui_HelperJobPlate_Green",
        "main_gui_HelperJobPlate_Blue",
        null,
    };

    public static readonly string[] _jobIconTable =
    {
        "main_gui_JobIcon00",
        "main_gui_JobIcon01",
        "main_gui_JobIcon02",
        "main_gui_JobIcon03",
        "main_gui_JobIcon04",
        null,
    };

    void Awake()
    {
        _parentObj  = null;
        _menuTop    = null;
        _menuRename = null;
        _menuReset  = null;
        _menuCopy   = null;
        // The background stays hidden until its texture has loaded in Update.
        _textureBG.cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Until Initialize runs, _state keeps its default value, LoadRequest, which is the first enum
    /// member.
    /// </summary>
    void Update()
    {
        switch (_state)
        {
            case PartyMenuState.LoadRequest:
                AssetBundleManager abm = AssetBundleManager.Get();
                // The request only starts the load. The texture is read back in LoadWait on later
                // frames.
                abm.LoadRequest(typeof(Texture2D), "Bundle/Common", "CommonSpaceBG");
                SequenceManager.ShowLoadingIcon(true);
                _state = PartyMenuState.LoadWait;
                break;
            case PartyMenuState.LoadWait:
                // GetObject returns null until the bundle is ready, so this branch polls once per
                // frame and keeps the loading icon visible until then.
                _textureBG.mainTexture = AssetBundleManager.Get().GetObject(typeof(Texture2D), "CommonSpaceBG", null) as Texture2D;
                if(_textureBG.mainTexture != null)
                {
                    SequenceManager.ShowLoadingIcon(false);
                    _textureBG.cachedGameObject.SetActive(true);
                    _state = PartyMenuState.Init;
                }
                break;
            // InitWindow runs only once per load. Later window changes come through setNextScene
            // and the tween handlers, not through this state.
            case PartyMenuState.Init:
                InitWindow();
                _state = PartyMenuState.Update;
                break;
            case PartyMenuState.Update:
                break;
        }
    }

    /// <summary>
    /// Every child is hidden and _state is reset to LoadRequest, so the background load runs again
    /// before the chosen window opens.
    /// </summary>
    public void Initialize(GameObject parent, PartyManager manager, PanelPartyList partyList, int partyIdx, WindowType type)
    {
        _parentObj   = parent;
        _partyManager = manager;
        _partyIndex  = partyIdx;
        _windowType = type;
        _partyList = partyList;
        for(int i = 0; i < _children.Length; i++ )
        {
            _children[i].gameObject.SetActive(false);
        }
        _state = PartyMenuState.LoadRequest;
    }

    public void Dissmiss()
    {
    }

    /// <summary>
    /// Activates only the child at index (int)_windowType and deactivates the others. The active
    /// child's menu gets this panel's gameObject, so it can call back into the public methods
    /// below. Only that menu's field is set; the other three are set to null.
    /// </summary>
    private void InitWindow()
    {
        for( int i = 0; i < _children.Length; i++ )
        {
            if(i == (int)_windowType)
            {
                _children[i].SetActive(true);
                switch(_windowType)
                {
                    case WindowType.Top:
                        _menuTop = _children[i].GetComponent<PartyMenuTop>();
                        _menuRename = null;
                        _menuReset = null;
                        _menuCopy = null;
                        if (_menuTop != null)
                        {
                            _menuTop.Initialize(gameObject, _partyManager, _partyList, _partyIndex);
                        }
                        // Playing forward opens the window. When the tween finishes forward,
                        // FinishTopTween turns its buttons back on.
                        _tweens[(int)_windowType].Play(true);
                        break;
                    case WindowType.Rename:
                        _menuTop = null;
                        _menuRename = _children[i].GetComponent<PartyMenuRename>();
                        _menuReset = null;
                        _menuCopy = null;
                        if (_menuRename != null)
                        {
                            _menuRename.Initialize(gameObject, _partyManager, _partyList, _partyIndex);
                        }
                        _tweens[(int)_windowType].Play(true);
                        break;
                    case WindowType.Reset:
                        _menuTop = null;
                        _menuRename = null;
                        _menuReset = _children[i].GetComponent<PartyMenuReset>();
                        _menuCopy = null;
                        if (_menuReset != null)
                        {
                            _menuReset.Initialize(gameObject, _partyManager, _partyList, _partyIndex);
                        }
                        _tweens[(int)_windowType].Play(true);
                        break;
                    case WindowType.Copy:
                        _menuTop = null;
                        _menuRename = null;
                        _menuReset = null;
                        _menuCopy = _children[i].GetComponent<PartyMenuCopy>();
                        if (_menuCopy != null)
                        {
                            _menuCopy.Initialize(gameObject, _partyManager, _partyList, _partyIndex);
                        }
                        _tweens[(int)_windowType].Play(true);
                        break;
                }
            }
            else
            {
                _children[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Takes buttons away from the current window and closes it with a reverse tween. _windowType
    /// changes to next at once, so when the reverse tween ends, the Finish*Tween handler's
    /// InitWindow opens next. For example, going from Top to Rename plays _tweens[0] backwards,
    /// then InitWindow activates child 1.
    /// </summary>
    public void setNextScene(WindowType next)
    {
        if(_windowType == WindowType.Top)
        {
            // Only the top window changes the selected party. Its current index is saved here so
            // that the next window works on that party.
            _partyIndex = _menuTop.getCurrentPartyIdx();
            _menuTop.setEnableButton(false);
            _tweens[0].Play(false);
        }
        else if (_windowType == WindowType.Rename)
        {
            _tweens[1].Play(false);
            _menuRename.setEnableButton(false);
        }
        else if (_windowType == WindowType.Reset)
        {
            _tweens[2].Play(false);
            _menuReset.setEnableButton(false);
        }
        else if (_windowType == WindowType.Copy)
        {
            _tweens[3].Play(false);
            _menuCopy.setEnableButton(false);
        }
        _windowType = next;
    }

    /// <summary>
    /// Forward means the window has just opened, so its buttons are turned on. Otherwise the window
    /// has just closed, and the window set by setNextScene is opened.
    /// </summary>
    private void FinishTopTween()
    {
        if(_tweens[0].direction == AnimationOrTween.Direction.Forward)
            _menuTop.setEnableButton(true);
        else
            InitWindow();
    }

    private void FinishRenameTween()
    {
        if (_tweens[1].direction == AnimationOrTween.Direction.Forward)
            _menuRename.setEnableButton(true);
        else
            InitWindow();
    }

    private void FinishCopyTween()
    {
        if (_tweens[3].direction == AnimationOrTween.Direction.Forward)
            _menuCopy.setEnableButton(true);
        else
            InitWindow();
    }

    private void FinishResetTween()
    {
        if (_tweens[2].direction == AnimationOrTween.Direction.Forward)
            _menuReset.setEnableButton(true);
        else
            InitWindow();
    }

    /// <summary>
    /// Goes back to the top window and asks the parent to select the party button for the stored
    /// index.
    /// </summary>
    public void Rename()
    {
        setNextScene(WindowType.Top);
        _parentObj.SendMessage("SetPartySelectButtonFromIndex", _partyIndex);
    }

    /// <summary>
    /// Stores the index before sending it, so _partyIndex follows the party that was cleared.
    /// </summary>
    public void Clear(int partyIdx)
    {
        _partyIndex = partyIdx;
        _parentObj.SendMessage("ClearTargetParty", _partyIndex);
    }

    /// <summary>
    /// The array is passed unchanged to the parent's PasteTargetParty handler.
    /// </summary>
    public void Copy(int[] partyIdx)
    {
        _parentObj.SendMessage("PasteTargetParty", partyIdx);
    }

    /// <summary>
    /// Uses _menuTop, so it only works while the top window is the active one; in the other windows
    /// that field is null.
    /// </summary>
    private void SetMainParty(int partyIdx)
    {
        _partyIndex = partyIdx;
        _partyList.SelectSetMain(_partyIndex);
        _menuTop.SetLeaderLabel();
    }

    public void SetMaxCost()
    {
        _menuTop.SetCostInfo();
    }

    public void Close(int partyIdx)
    {
        _parentObj.SendMessage("ClosePartyMenu", partyIdx);
    }

    private void UseItem()
    {
        _parentObj.SendMessage("UseItem");
    }

    /// <summary>
    /// Returns null if the parent object has no SeqParty component.
    /// </summary>
    public SeqParty GetSeqParty()
    {
        SeqParty _seqParty = _parentObj.GetComponent<SeqParty>();
        return _seqParty;
    }
}
