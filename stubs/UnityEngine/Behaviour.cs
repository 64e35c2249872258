// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; }
		}
	}
}
