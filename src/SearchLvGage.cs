/*
 * Drives a level/experience gauge that follows a character. Awake hides everything, Initialize
 * attaches it to a parent, and SetExperience either shows the "LEVEL MAX" labels or starts a fill
 * animation. Update then advances the fill each frame. The experience value carries the level in
 * its integer part and the fill in its fraction. Each level crossed during the fill turns on a
 * free level-up popup. FinishTweenAlpha later hides the oldest of these popups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SearchLvGage : MonoBehaviour
{
	private enum eDisplayType
	{
		Life,
		Experience
	}
	
	public Transform _objGageBase;
	public Transform _nullGageDamage;
	public Transform _nullGageHP;
	public UISprite _sprFrame;
	public UISprite _sprHP;
	private SearchLvGage.eDisplayType _displayType;
	public int _maxHPVal;
	public UILabel _expLabel;
	public GameObject[] _lvUp;
	public UILabel _lvMaxLabel;
	public UILabel _lvMaxLabel_shadow;
	private Transform _myTrans;
	private GameObject _myGameobject;
	private GameObject _objGageBaseGameobject;
	private int _currentHP;
	private float _currentDamage;
	private float _animHPCounter;
	private float _gageAnimSpeed;
	private bool _animateGage;
	private float _currentExpRate;
	private float _targetExpRate;
	private int _currentLevel;
	private float _counter;
	private float _counterStat;
	private float _txtPosZ;
	private Vector3 _prePos3D = new Vector3(float.NaN, float.NaN, float.NaN);
	private Vector3 _offset3DPosition;
	private float _gaugeScale;
	private int _bOtherIconBlinkClunt;
	private Vector3 _otherIconBasePos;
	private int _LvUpCount;
	private Animation _nullGageAnim;
	private readonly int _depthMessage = -5000;
	
	public UIWidget[] _widgetList = new UIWidget[12];
	
	private LinkedList<StatusMessage> _dispStatusMessageObj = new LinkedList<StatusMessage>();
	
	private LinkedList<TxtDamage> _dispTxtDamageObj = new LinkedList<TxtDamage>();
	
	/// <summary>
	/// One entry per _lvUp slot, holding the _LvUpCount value at the time that popup was shown, or
	/// -1 while the slot is free.
	/// </summary>
	private int[] useLvUpIndex = new int[] {
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1
	};
	
	private GameObject _manacycle_nullNum;
	
	private UILabel _manacycle_label_numerator;
	
	private UILabel _manacycle_label_denominator;
	
	private bool _manacycle_blink;
	
	private int _manacycle_blinkNum;
	
	private int _manacycle_blinkCount;
	
	private float _manacycle_numeratorAnimTimeCount;
	
	private Vector3 _manacycle_numeratorBaseScale;
	
	private float _manacycle_numeratorAnimScale = 1f;
	
	private float _sskillRate;
	
	private float _sskillColorTime;
	
	private eCharaType _widgetType;
	
	private int[] _widgetDepth;
	
	private CharaBehavior _parent;
	
	public GameObject cachedGameObject
	{
		get
		{
			return this._myGameobject;
		}
	}
	
	public Transform cachedTransform
	{
		get
		{
			return this._myTrans;
		}
	}
	
	internal Vector3 offset3D
	{
		get
		{
			return this._offset3DPosition;
		}
		set
		{
			this._offset3DPosition = value;
		}
	}
	
	public CharaBehavior ParentChara
	{
		get
		{
			return this._parent;
		}
		set
		{
			this._parent = value;
		}
	}
	
	/// <summary>
	/// Stops tracking a status message; a message not in the list is ignored.
	/// </summary>
	public void destStatusMessage(StatusMessage td)
	{
		if (this._dispStatusMessageObj.Contains(td))
		{
			LinkedListNode<StatusMessage> node = this._dispStatusMessageObj.Find(td);
			this._dispStatusMessageObj.Remove(node);
			return;
		}
	}
	
	/// <summary>
	/// Stops tracking a damage text; a text not in the list is ignored.
	/// </summary>
	public void destTxtDamage(TxtDamage td)
	{
		if (this._dispTxtDamageObj.Contains(td))
		{
			LinkedListNode<TxtDamage> node = this._dispTxtDamageObj.Find(td);
			this._dispTxtDamageObj.Remove(node);
			return;
		}
	}
	
	/// <summary>
	/// Starts fully hidden, with the gauge animation stopped; Initialize with a non-null parent is
	/// what activates the object.
	/// </summary>
	public void Awake()
	{
		this._myTrans = base.transform;
		this._myGameobject = base.gameObject;
		this._objGageBaseGameobject = this._objGageBase.gameObject;
		this._nullGageAnim = this._objGageBase.GetComponent<Animation>();
		if (this._nullGageAnim != null)
		{
			this._nullGageAnim.Stop();
		}
		this._displayType = SearchLvGage.eDisplayType.Experience;
		this._myGameobject.SetActive(false);
		this._expLabel.cachedGameObject.SetActive(false);
		for (int i = 0; i < this._lvUp.Length; i++)
		{
			this._lvUp[i].SetActive(false);
		}
		this._lvMaxLabel.cachedGameObject.SetActive(false);
		this._lvMaxLabel_shadow.cachedGameObject.SetActive(false);
	}
	
	public void OnDestroy()
	{
		this._myTrans = null;
		this._myGameobject = null;
		this._objGageBaseGameobject = null;
		this.ParentChara = null;
	}
	
	public void Update()
	{
		// While the object is inactive the fill does not advance, so the animation resumes where
		// it stopped.
		if (!this._myGameobject.activeInHierarchy)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		this.UpdateExperience(deltaTime);
	}
	
	private void UpdateExperience(float delta_time)
	{
		if (this._animateGage)
		{
			SoundManager.GetSePlayer().PlaySE("SE_EXP_UP");
			// The fill advances at _gageAnimSpeed per second and is clamped to the target, which
			// also ends the animation.
			this._currentExpRate += this._gageAnimSpeed * delta_time;
			if (this._currentExpRate > this._targetExpRate)
			{
				this._currentExpRate = this._targetExpRate;
				this._animateGage = false;
			}
			// For example, a rate of 3.4 gives level 3 and a gauge width of 0.4.
			int level = (int)this._currentExpRate;
			this.SetExpScale(this._currentExpRate - (float)level);
			// Only one popup is shown per call, even when a single large step crosses several
			// levels.
			if (level > this._currentLevel)
			{
				this._currentLevel = level;
				for (int i = 0; i < this._lvUp.Length; i++)
				{
					if (!this._lvUp[i].activeSelf)
					{
						this._lvUp[i].SetActive(true);
						this.useLvUpIndex[i] = this._LvUpCount;
						SoundManager.GetSePlayer().PlaySE("SE_EXP_UP");
						break;
					}
				}
				// The order counter also increases when every popup slot is busy and no popup is
				// shown.
				this._LvUpCount++;
			}
		}
	}
	
	/// <summary>
	/// A null parent leaves the gauge hidden and unparented.
	/// </summary>
	public void Initialize(GameObject parent)
	{
		if (parent != null)
		{
			Transform transform = parent.transform;
			this._myGameobject.SetActive(true);
			this.SetParent(transform);
		}
	}
	
	public void SetExperience(float baseRate, float targetRate, string msg, bool maxLv)
	{
		this._displayType = SearchLvGage.eDisplayType.Experience;
		// At max level the fill animation state is left untouched, so any earlier animation keeps
		// running.
		if (maxLv)
		{
			this.SetResultTextDispTime(msg, Color.yellow, 60f);
			this._lvMaxLabel.cachedGameObject.SetActive(true);
			this._lvMaxLabel.text = "LEVEL MAX";
			this._lvMaxLabel.color = Color.red;
			this._lvMaxLabel_shadow.cachedGameObject.SetActive(true);
			this._lvMaxLabel_shadow.text = "LEVEL MAX";
			this._lvMaxLabel_shadow.color = Color.black;
		}
		else
		{
			this._currentExpRate = baseRate;
			this._targetExpRate = targetRate;
			this._currentLevel = (int)this._currentExpRate;
			this.SetExpScale(this._currentExpRate - (float)this._currentLevel);
			// The speed equals the distance to cover, so a full fill takes one second of
			// deltaTime. For example, 2.5 to 3.25 moves at 0.75 per second.
			this._gageAnimSpeed = targetRate - baseRate;
			this._animateGage = true;
			this.SetResultTextDispTime(msg, Color.yellow, 60f);
		}
		// The gauge sprite under _nullGageHP is tinted yellow in both branches.
		UISlicedSprite componentInChildren = this._nullGageHP.GetComponentInChildren<UISlicedSprite>();
		componentInChildren.color = Color.yellow;
	}
	
	public void SetActive(bool active)
	{
		this._objGageBaseGameobject.SetActive(active);
	}
	
	/// <summary>
	/// Resets the local position, rotation and scale so the gauge sits exactly on the new parent.
	/// </summary>
	private void SetParent(Transform parent)
	{
		this._myTrans.parent = parent;
		this._myTrans.localPosition = Vector3.zero;
		this._myTrans.localRotation = Quaternion.identity;
		this._myTrans.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Only the x scale changes, so the gauge width tracks the 0–1 fraction passed in.
	/// </summary>
	private void SetExpScale(float val)
	{
		Vector3 localScale = this._nullGageHP.localScale;
		localScale.x = val;
		this._nullGageHP.localScale = localScale;
	}
	
	private void FinishTweenAnimation()
	{
	}
	
	/// <summary>
	/// Hides the popup whose recorded order number is smallest, which is the earliest one still
	/// shown.
	/// </summary>
	private void FinishTweenAlpha()
	{
		// Order numbers of 100 or more are never picked. If no slot is in use, slot 0 is cleared
		// and hidden.
		int oldestCount = 100;
		int oldestSlot = 0;
		for (int i = 0; i < this.useLvUpIndex.Length; i++)
		{
			if (this.useLvUpIndex[i] >= 0 && this.useLvUpIndex[i] < oldestCount)
			{
				oldestCount = this.useLvUpIndex[i];
				oldestSlot = i;
			}
		}
		this.useLvUpIndex[oldestSlot] = -1;
		this._lvUp[oldestSlot].SetActive(false);
	}
	
	public void resetLevelUp()
	{
		for (int i = 0; i < this._lvUp.Length; i++)
		{
			this._lvUp[i].SetActive(false);
		}
	}
	
	public void SetResultTextDispTime(string txt, Color col, float disp_time)
	{
		this._expLabel.cachedGameObject.SetActive(true);
		this._expLabel.text = txt;
		this._expLabel.color = col;
	}
	
	/// <summary>
	/// A 100-second step lets any running fill reach its target in one call, since the step is then
	/// clamped. If no fill is animating, nothing changes.
	/// </summary>
	public void SkipExperience()
	{
		this.UpdateExperience(100f);
	}
}
