// Stand-in for UnityEngine.AsyncOperation: a level load that the frame loop finishes at the end of a frame.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction, IPending
	{
		internal bool additive;

		bool finished;

		public bool allowSceneActivation = true;

		public int priority;

		public bool isDone
		{
			get { return finished; }
		}

		public float progress
		{
			get { return finished ? 1f : allowSceneActivation ? 0f : 0.9f; }
		}

		bool IPending.Done
		{
			get { return finished; }
		}

		internal void Finish()
		{
			finished = true;
		}
	}
}
