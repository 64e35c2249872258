/*
 * Waits for the intro animation to stop, then sends the stored message name to the sequence object
 * and destroys itself. Initialize sets the target and message name; Update goes from In to Out and
 * then to Max, after which it does nothing.
 */
using UnityEngine;

public class PanelSearchStartEffect : MonoBehaviour {

	public GameObject _nullInfo;
	
	private GameObject _sequenceObj;	// コールバックの親
	private string _funcName;			// コールバックの名前
	
	public Animation _animation;
	private enum AnimState
	{
		In,
		Loop,
		Out,
		Max,
	};
	
	private AnimState _animState;
	private int _count;
	
	void Awake ()
	{
		
	}
	
	// 親とメッセージを受け取る				
	public void Initialize(GameObject seqObj, string funcName)
	{
		_sequenceObj = seqObj;
		_funcName	= funcName;
		_animState = AnimState.In;
	}
	
	void Update()
	{
		
		switch(_animState)
		{
			case AnimState.In:
			{
				// 入りのあにめが終了していたら、終了処理へ
				if(!_animation.isPlaying)
				{
					_animState = AnimState.Out;
					
				}
				break;
			}
			case AnimState.Out:
			{
				// 親がいるか存在
				if(_sequenceObj != null && _funcName.Length > 0)
				{
					// DontRequireReceiver avoids an error when the target has no method with this
					// name.
					_sequenceObj.SendMessage(_funcName, SendMessageOptions.DontRequireReceiver);
					// Setting Max makes any later Update frames do nothing before the destroy
					// takes effect.
					_animState = AnimState.Max;
					Dismiss();
				}
				break;
			}
		}
	}
	
	
	/// <summary>　　　　　　　　
	/// 終了
	/// </summary>　　　　　　　　
	public void Dismiss()
	{
		NGUITools.Destroy(gameObject);
		_sequenceObj	= null;
	}
}
