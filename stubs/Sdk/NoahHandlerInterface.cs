// Stand-in for the Noah SDK's NoahHandlerInterface: the messages the ad service sends to the
// game's NoahHandler object, each with a JSON text.
namespace NoahUnity
{
	public interface NoahHandlerInterface
	{
		void On15minutes();
		void OnCommit(string arg);
		void OnConnect(string arg);
		void OnDelete(string arg);
		void OnGetPoint(string arg);
		void OnGUID(string arg);
		void OnPurchased(string arg);
		void OnUsedPoint(string arg);
		void OnBannerView(string arg);
		void OnReview(string arg);
		void OnRewardView(string arg);
		void OnOffer(string arg);
		void OnShop(string arg);
		void NoahBannerWallViewControllerDidFnish(string arg);
		void NoahOfferViewControllerDidDisappear(string arg);
	}
}
