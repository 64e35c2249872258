/*
 * Shows the characters whose search expeditions have finished, then reports back to a caller.
 * Initialize stores the GameObject and method name to notify and turns on the background collider.
 * Update then steps a state machine: Load requests icon textures and lays out the slots, LoadWait
 * polls until every icon has arrived, In plays the info animation, and Out sends the message and
 * destroys the panel. Load and LoadWait walk the explorer list with the same finished-entry
 * filter, so the n-th finished explorer maps to icon slot n in both passes.
 */
using UnityEngine;

public class PanelSearchEndEffect : MonoBehaviour
{
	public GameObject _nullInfo;
	public Collider _fadeBG;
	public UITexture[] _charaIcon;

	private GameObject _sequenceObj;
	private string _funcName;
	private Animation _animation;
	private AnimState _animState;
	private int _count;

	enum AnimState
	{
		Load = 0,
		LoadWait,
		In,
		Loop,
		Out,
		Max,
	};

	void Awake()
	{
		// The collider stays off until Initialize, so the background only takes effect while the
		// effect is running.
		_fadeBG.enabled = false;
	}

	public void Initialize(GameObject seqObj, string funcName)
	{
		_sequenceObj = seqObj;
		_funcName = funcName;

		_fadeBG.enabled = true;

		// Load is value 0, so a fresh component already starts here; Initialize sets it
		// explicitly.
		_animState = AnimState.Load;
	}

	void Update()
	{
		bool isSingleIcon = true;

		switch (_animState)
		{
			case AnimState.Load:
				{
					// An absent or empty explorer list skips loading and goes straight to Out.
					if (DataManager.search.explorer_list == null || DataManager.search.explorer_list.Length <= 0)
					{
						_animState = AnimState.Out;
						break;
					}

					int chrIconCount = 0;
					for (int i = 0; i < DataManager.search.explorer_list.Length; i++)
					{
						if (DataManager.search.explorer_list[i] == null || !DataManager.search.explorer_list[i].isFinish())
						{
							continue;
						}

						// The card index is turned into a card ID, and that ID names the bundle
						// texture with five digits, e.g. ID 42 gives cha_2d_icon_00042.
						int cardId = DataManager.user.player.GetCardIDByIndex(DataManager.search.explorer_list[i].card_idx);
						string texName = string.Format("cha_2d_icon_{0:D5}", cardId);
						AssetBundleManager.Get().LoadRequest(
								typeof(Texture2D),
								"Bundle/Card_Icon",
								texName
								);

						// Each used slot shows the blank placeholder until LoadWait swaps in the
						// requested texture.
						_charaIcon[chrIconCount].enabled = false;
						_charaIcon[chrIconCount].mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
						_charaIcon[chrIconCount].enabled = true;

						chrIconCount++;
					}

					// With no finished explorer there is no icon to wait for, so go straight to Out.
					if (chrIconCount == 0)
					{
						_animState = AnimState.Out;
						break;
					}

					// Slots are centred by count. Three icons sit at x -85, 0 and 85, two at -42
					// and 42, and one at 0, with unused slots hidden.
					if ( chrIconCount == 3 )
					{
						_charaIcon[ 0 ].cachedGameObject.SetActive( true );
						_charaIcon[ 1 ].cachedGameObject.SetActive( true );
						_charaIcon[ 2 ].cachedGameObject.SetActive( true );

						_charaIcon[ 0 ].cachedTransform.localPosition = new Vector3( -85.0f, 0.0f, 0.0f );
						_charaIcon[ 1 ].cachedTransform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
						_charaIcon[ 2 ].cachedTransform.localPosition = new Vector3( 85.0f, 0.0f, 0.0f );
					}
					else if ( chrIconCount == 2 )
					{
						_charaIcon[ 0 ].cachedGameObject.SetActive( true );
						_charaIcon[ 1 ].cachedGameObject.SetActive( true );
						_charaIcon[ 2 ].cachedGameObject.SetActive( false );

						_charaIcon[ 0 ].cachedTransform.localPosition = new Vector3( -42.0f, 0.0f, 0.0f );
						_charaIcon[ 1 ].cachedTransform.localPosition = new Vector3( 42.0f, 0.0f, 0.0f );
					}
					else
					{
						_charaIcon[ 0 ].cachedGameObject.SetActive( true );
						_charaIcon[ 1 ].cachedGameObject.SetActive( false );
						_charaIcon[ 2 ].cachedGameObject.SetActive( false );

						_charaIcon[ 0 ].cachedTransform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
					}

					// The progress icon stays up until LoadWait finds every texture.
					SequenceManager.ShowProgressIcon(true);

					_animState = AnimState.LoadWait;
					break;
				}
			case AnimState.LoadWait:
				{
					bool loaded = true;

					bool isLoaded = false;
					int chrCount = 0;
					for (int i = 0; i < DataManager.search.explorer_list.Length; i++)
					{
						if (DataManager.search.explorer_list[i] == null || !DataManager.search.explorer_list[i].isFinish())
						{
							continue;
						}

						int cardId = DataManager.user.player.GetCardIDByIndex(DataManager.search.explorer_list[i].card_idx);
						string texName = string.Format("cha_2d_icon_{0:D5}", cardId);
						// GetObject is polled every frame, and a null result means the texture
						// requested in Load is not ready yet.
						Texture2D tex = AssetBundleManager.Get().
								GetObject(
										typeof(Texture2D),
										texName,
										null) as Texture2D;

						if (tex != null)
						{
							loaded &= isSingleIcon;
							isLoaded = true;

							// Comparing names keeps the same texture from being reassigned every
							// frame once it is in place.
							if (_charaIcon[chrCount].mainTexture.name != tex.name)
							{
								_charaIcon[chrCount].enabled = false;
								_charaIcon[chrCount].mainTexture = tex;
								_charaIcon[chrCount].enabled = true;
							}
						}
						else
						{
							loaded = false;
						}

						chrCount++;
					}

					// Advances only when at least one texture was found and none was missing.
					if (isLoaded && loaded)
					{
						SequenceManager.ShowProgressIcon(false);

						_animation = _nullInfo.GetComponent<Animation>();
						_animation.Play("Home_SearchInfo_01");
						_animState = AnimState.In;
					}
					break;
				}
			case AnimState.In:
				{
					// Waits for the clip started in LoadWait to finish before notifying.
					if (!_animation.isPlaying)
					{
						_animState = AnimState.Out;
					}
					break;
				}
			case AnimState.Out:
				{
					// Advances only when a target and a method name are set; otherwise Out is
					// checked again each frame. DontRequireReceiver means a target without that
					// method raises no error.
					if (_sequenceObj != null && _funcName.Length > 0)
					{
						_sequenceObj.SendMessage(_funcName, SendMessageOptions.DontRequireReceiver);

						// Max has no case, so Update does nothing further while the destroy
						// completes.
						_animState = AnimState.Max;
						Dismiss();
					}
					break;
				}
		}
	}

	public void Dismiss()
	{
		NGUITools.Destroy(this.gameObject);

		_sequenceObj = null;
	}
}
