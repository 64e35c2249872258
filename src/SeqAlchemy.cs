/*
 * Runs the alchemy scene as a small state machine driven by Update. Awake enters Load; the next
 * frame moves to Start, which plays the menu BGM and initializes AlchemyBase once before idling in
 * Wait. EndAlchemy switches to End, whose Update requests the Map sequence, while ExitSeqAlchemy
 * jumps directly to a named sequence.
 */
using UnityEngine;

public class SeqAlchemy : MonoBehaviour {

	enum Sequense
	{
		None,
		Start,
		Load,
		Wait,
		End
	}

	public AlchemyBase _alchemyBase;

	private Sequense _sequense;

	// UnityMonoBehaviourメソッド
	void Awake()
	{
		this.SetSequence(Sequense.Load);
		// Gives AlchemyBase its back-reference before its Initialize runs in the Start step.
		this._alchemyBase.Parent = this;
	}

	// Update is called once per frame
	void Update () {
		switch(_sequense)
		{
		case Sequense.None:
			break;
			
		case Sequense.Load:
			this.SetSequence(Sequense.Start);
			break;
			
		case Sequense.Start:
			SoundManager.GetBgmPlayer().Play("BGM_MENU");
			this._alchemyBase.Initialize();
			this.SetSequence(Sequense.Wait);
			break;
			
		case Sequense.Wait:
			break;
			
		case Sequense.End:
			SequenceManager.ChangeSequence("Map");
			break;
			
		default:
			break;
		}
	}
	
	// シーケンスを設定
	private void SetSequence(Sequense sequense)
	{
		this._sequense = sequense;
	}

	void OnTapMap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		this.EndAlchemy();
	}

	public void EndAlchemy()
	{
		this.SetSequence(Sequense.End);
	}

	public void ExitSeqAlchemy(string nextSeqName, TransitionType transType, bool stopBgm)
	{
		if (stopBgm) {
			SoundManager.GetBgmPlayer().FadeOut(0.5f);
		}
		// Set before the sequence change, so it is already true when the next sequence starts.
		SeqReward._isAlchemy = true;
		SequenceManager.ChangeSequence(nextSeqName, transType);
	}
}
