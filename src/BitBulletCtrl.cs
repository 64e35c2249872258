/*
 * Keeps a ring of bits orbiting a parent character and later sends the ring off on its own
 * velocity. initialize records the parent, the attacker, two radii and a spin speed; addBitBullet
 * registers each bit and spreads their base angles evenly; each FixedUpdate then writes one shared
 * center, radius, angle and state into every live bit. The state runs 0 (first step, snap to the
 * parent), 1 (follow the parent), 2 (thrown: drift while the radius grows for two seconds) and 3
 * (keep drifting). Losing either character destroys all bits and this object, and an empty bit
 * list also destroys it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class BitBulletCtrl : MonoBehaviour
{
	protected WeakReferenceGeneric<CharaBehavior> _parentChara = null;
	protected WeakReferenceGeneric<CharaBehavior> _attackerChara = null;

	private int m_state;
	private Vector3 m_Position = Vector3.zero;
	protected Vector2 m_velocity;

	private float m_fdeltaRotValue;
	private float m_fRotRadius;
	private float m_fRotValue;
	private float m_fthrowRotRadius;
	private float m_fNowRotRadius;

	private float m_fState0Time;

	private List<WeakReferenceGeneric<BitBullet>> m_BitList = new List<WeakReferenceGeneric<BitBullet>>();

	private int m_nBitNum = 0;
	private int m_nBitMaxNum = 0;
	internal int BitNum
	{
		get { return m_nBitNum; }
		set { m_nBitNum = value; }
	}
	internal int BitMaxNum
	{
		get { return m_nBitMaxNum; }
		set { m_nBitMaxNum = value; }
	}

	internal void initialize(CharaBehavior parent,CharaBehavior attacker, Vector2 vel, float rotRadius,float throwRotRadius, float deltaRotValue)
	{
		// The maximum is fixed at 5 here, but nothing in this class checks it when bits are added.
		m_nBitMaxNum = 5;

		_parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
		_attackerChara = new WeakReferenceGeneric<CharaBehavior>(attacker);

		// parent is dereferenced here, so it must be non-null.
		m_Position = parent.cachedTransform.position;
		m_fRotRadius = rotRadius;
		m_fthrowRotRadius = throwRotRadius;
		m_fdeltaRotValue = deltaRotValue;
		m_fNowRotRadius = 0.0f;

		// State 0 makes the next FixedUpdate set the orbit radius and snap the center to the
		// parent.
		m_state = 0;

		m_velocity = vel;

		m_fState0Time = 0.0f;
	}
	//! ビット一つだけ射出を行う
	internal void throwBitBullet()
	{
		CharaBehavior obj = null;
		if(_parentChara != null)
		{
			obj = _parentChara.Target;
		}
		if (obj != null)
		{
			// Only an orbiting ring can be thrown; in states 2 and 3 this call only resets the
			// timer below.
			if (m_state == 0 || m_state == 1)
			{
				m_state = 2;
				// Clears the parent's reference to this controller, so from here on the ring moves
				// by m_velocity.
				obj.BitBulletCtrl = null;
			}
		}
		// State 2 reads this clock to grow the radius over two seconds from the throw.
		m_fState0Time = 0.0f;
	}

	//! ビットランチャー装備追加時に行われる
	internal void addBitBullet(BitBullet bit,float delay)
	{
		CharaBehavior obj = null;
		if (_parentChara != null)
		{
			obj = _parentChara.Target;

			if (obj == null || obj.IsAlive() == false)
			{
				bitAllClear();
				m_BitList.Clear();
				Destroy(gameObject);
				return;
			}
		}
		m_Position = obj.cachedTransform.position;

		// The delay scales with the number of bits already held: with delay 0.1, the third bit
		// added (m_nBitNum 2) gets 0.2.
		bit.delay = delay * m_nBitNum;
		WeakReferenceGeneric<BitBullet> weakBit = new WeakReferenceGeneric<BitBullet>(bit);
		m_BitList.Add(weakBit);
		m_nBitNum = m_BitList.Count;
		// Passing true re-spreads base angles, so four bits sit at 0, 90, 180 and 270 degrees.
		reposition(true);
	}

	private void FixedUpdate()
	{
		float deltatime = BattleManager.GetDeltaTime();

		// The clock advances in every state, but only state 2 reads it.
		m_fState0Time += deltatime;
		bool btargetloss = false;
		CharaBehavior obj = null;
		if (_parentChara != null)
		{
			obj = _parentChara.Target;
			if (obj == null || obj.IsAlive() == false)
			{
				btargetloss = true;
			}
		}
		CharaBehavior obj_atk = null;
		if (_attackerChara != null)
		{
			obj_atk = _attackerChara.Target;
			if (obj_atk == null || obj_atk.IsAlive() == false)
			{
				btargetloss = true;
			}
		}

		if (btargetloss == true)
		{
			bitAllClear();
			m_BitList.Clear();
			if (obj != null)
			{
				obj.BitBulletCtrl = null;
			}
			Destroy(gameObject);
			return;
		}

		if (m_state == 0)
		{
			m_fNowRotRadius = m_fRotRadius;
			m_Position = obj.cachedTransform.position;
			m_state++;
		}
		else if (m_state == 1)
		{
			m_Position = obj.cachedTransform.position;
		}
		else if (m_state == 2)
		{
			// Fraction of two seconds: at 1 s with rotRadius 1 and throwRotRadius 3, the radius is
			// 1 + 2 * 0.5 = 2.
			float work = m_fState0Time / 2.0f;
			if (work >= 1.0f)
			{
				m_state++;
				m_fNowRotRadius = m_fthrowRotRadius;
			}
			else
			{
				m_fNowRotRadius = m_fRotRadius + (m_fthrowRotRadius-m_fRotRadius) * work;
			}
			m_Position += new Vector3(m_velocity.x * deltatime, m_velocity.y * deltatime, 0.0f);
		}
		else
		{
			m_Position += new Vector3(m_velocity.x * deltatime, m_velocity.y * deltatime, 0.0f);
		}

		m_fRotValue += m_fdeltaRotValue * deltatime;
		// Only one wrap is applied per step, so a step that adds more than 360 leaves the angle
		// above 360.
		if (m_fRotValue > 360.0f)
		{
			m_fRotValue -= 360.0f;
		}

		// Walking backwards lets dead entries be removed without skipping any.
		for (int i = m_BitList.Count - 1; i >= 0; i--)
		{
			WeakReferenceGeneric<BitBullet> weakBit = m_BitList[i];
			if(weakBit == null || weakBit.Target == null)
			{
				m_BitList.Remove(weakBit);
			}
		}
		// false keeps the existing base angles; if no bits remain, reposition destroys this
		// object.
		reposition(false);
    }

	//! 回転位置の再配置
	private void reposition(bool bAdd)
	{
		if(m_BitList.Count <= 0)
		{
			Destroy(gameObject);
			return;
		}

		// bit_index counts only entries with a live target, while m_nBitNum counts every entry in
		// the list.
		m_nBitNum = m_BitList.Count;
		int bit_index = 0;
		foreach (WeakReferenceGeneric<BitBullet> w in m_BitList)
		{
			if (w == null)
			{
				continue;
			}

			BitBullet obj = w.Target;
			if (obj == null)
			{
				continue;
			}
			if (bAdd)
			{
				obj.baseRotValue = 360.0f * bit_index / m_nBitNum;
			}
			obj.RotRadius = m_fNowRotRadius;
			obj.basePosition = m_Position;
			obj.RotValue = m_fRotValue;
			// The bits receive this controller's state on every step.
			obj.BitBulletState = m_state;

			bit_index++;
		}
	}

	/// <summary>
	/// ビットをすべて破棄する
	/// </summary>
	private void bitAllClear()
	{
		foreach (WeakReferenceGeneric<BitBullet> w in m_BitList)
		{
			if (w == null)
			{
				continue;
			}

			BitBullet obj = w.Target;
			if (obj == null)
			{
				continue;
			}
			Destroy(obj.gameObject);
		}
	}
}
