// Stand-in for the Lobi SDK's LobiCoreBridge (the player's Lobi account). No Lobi account is
// reachable from this machine: no user has an ExID, and binding answers "not bound" to the
// LobiEventReceiver.
namespace Kayac.Lobi.SDK
{
	public static class LobiCoreBridge
	{
		public static bool HasExIdUser()
		{
			return false;
		}

		public static void BindToLobiAccount()
		{
			if (LobiEventReceiver.Instance.IsBoundWithLobiAccountAction != null)
			{
				LobiEventReceiver.Instance.IsBoundWithLobiAccountAction(false);
			}
		}
	}
}
