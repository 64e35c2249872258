/*
 * Wraps an ItemTreasureBox created from a prefab under _nullTreasureBox. It shows a "first reward"
 * label a short time after the box animation starts. Initialize must run before the animation
 * methods, because they use the created box.
 */
using UnityEngine;

public class UzuTreasureBox : MonoBehaviour
{
	/////////////////////////////////////

	[SerializeField]
	private GameObject _firstRewardLabel;
	[SerializeField]
	private GameObject _nullTreasureBox;

	private ItemTreasureBox _treasureBox;
	private bool _isFirst = false;
	/// <summary>
	/// Time in seconds at which the first-reward label appears; 0 means none is pending.
	/// </summary>
	private float _firstDispTime = 0.0f;
	private float _timer = 0.0f;

	/////////////////////////////////////

	public bool IsFirst	{ get { return _isFirst; } }


	public void Initialize( UzuResultReward reward, bool isFirst )
	{
		_isFirst = isFirst;
		_firstDispTime = 0.0f;
		_timer = 0.0f;

		// ItemTreasureBoxのインスタンス生成
		if( _treasureBox == null )
		{
			GameObject go = NGUITools.AddChild( _nullTreasureBox, Resources.Load( "2D/Prefab/Common/Panel_TreasureBox" ) as GameObject );
			_treasureBox = go.GetComponent<ItemTreasureBox>();
		}

		// ItemTreasureBoxの初期化
		if( _treasureBox != null )
		{
			ItemDetail detal = new ItemDetail
			{
				treasure = reward.treasure,
				type = reward.type,
				id = reward.id,
				val = reward.val,
				isClosed = true,
				fever = 0,
				bravely = 0,
				special = false
			};
			_treasureBox.Initialize( detal, false, false );
		}
	}

	private void Update()
	{
		if( IsFirst && _firstDispTime > 0.0f )
		{
			_timer += Time.deltaTime;

			if( _firstDispTime <= _timer )
			{
				_firstDispTime = 0.0f;
				_firstRewardLabel.SetActive( true );
			}
		}
	}


	public void StartAnimation( float delay  )
	{
		if( IsFirst )
		{
			// 開封しないときは効果音を含めてスキップされる
			// なので、少し余分に時間経過させておく
			_firstDispTime = delay + 0.5f;
			_timer = 0.0f;
		}

		_treasureBox.StartAnimation( delay, false );
	}

	public void SkipAnimation()
	{
		if( IsFirst )
		{
			// Jumps the timer to its target so the next Update shows the label at once.
			_timer = _firstDispTime;
		}

		_treasureBox.SkipAnimation();
	}

	public bool IsAnimationEnd()
	{
		return _treasureBox.IsAnimationEnd();
	}

}
