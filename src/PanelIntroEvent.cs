/*
 * Plays numbered tutorial voice clips in step with an intro animation. It walks a list of start
 * times, moving on when the animation reaches the next time or when the player taps. Update and
 * the tap handler share the current index: each stops the current clip, steps the index and starts
 * the next one. Index 0 plays clip 1.
 */
using UnityEngine;

public class PanelIntroEvent : MonoBehaviour {
	/// <summary>
	/// Segment start times in seconds; entry i+1 ends segment i.
	/// </summary>
	private float[] _timeline ={2f, 6f, 14.5f, 20f, 25.5f, 32.5f, 40f, 45.5f, 50.5f};
	
	AnimationState	_animState;
	const string _fileName = "VOICE_Tutorial_OP_";
	int _curTimeIdx;
	bool _isPlayVoice;
	
	void Start () 
	{
		_animState = GetComponent<Animation>()["Tutorial_A1_01"];
		_curTimeIdx = 0;
		_isPlayVoice = false;
	}
	
	void OnEnable()
	{
		FingerGestures.OnFingerTap += IntroEvent_OnFingerTap;
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerTap -= IntroEvent_OnFingerTap;
	}
	
	// Update is called once per frame
	void Update () 
	{
        // With nine entries, advancing halts at index 8, after clip 9 has started.
        if (_curTimeIdx >= _timeline.Length - 1)
				return;

        // The flag makes sure the first clip starts only once, after 2 seconds of animation.
        if (_animState.time > 2f && _isPlayVoice == false)
        {
            string name = _fileName + (_curTimeIdx + 1).ToString();
            SoundManager.GetSePlayer().PlayVoice(name, Vector3.zero, 1f);
            _isPlayVoice = true;
        }

        float fTime = _timeline[_curTimeIdx + 1];
		if (_animState.time >= fTime)
		{
			string name = _fileName + (_curTimeIdx + 1).ToString();
			SoundManager.GetSePlayer().Stop(name);
			_curTimeIdx++;
			
			name = _fileName + (_curTimeIdx + 1).ToString();
			SoundManager.GetSePlayer().PlayVoice(name, Vector3.zero, 1f);
		}
	}
	
	void IntroEvent_OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{
		if (_curTimeIdx >= _timeline.Length - 1)
			return;
				
		// A tap skips only after the current segment has run at least one second; for example,
		// index 1 needs the time to be at least 7.
		if (_animState.time >= _timeline[_curTimeIdx]+1f)
		{
			string name = _fileName + (_curTimeIdx + 1).ToString();
			SoundManager.GetSePlayer().Stop(name);
			_curTimeIdx++;
			
			name = _fileName + (_curTimeIdx + 1).ToString();
			SoundManager.GetSePlayer().PlayVoice(name, Vector3.zero, 1f);
			
			_animState.time = _timeline[_curTimeIdx];		// timeline 순서대로 강제로 이동
		}
	}
}
