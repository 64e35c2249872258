// Stand-in for the Noah ad SDK (NoahUnity.Noah). No ad service is reachable here: no banner or
// offer wall opens, no Noah ID is ever issued and no offer is on.
using System;
using NoahPlugin;

namespace NoahUnity
{
	public class Noah
	{
		public enum ResultState
		{
			K_ERR_NONE,
			K_ERR_NOAH_SUCCESS,
			K_ERR_NOAH_CLOSE,
			K_ERR_INVALID_PARAM,
			K_ERR_BALANCE_INSUFFICIENT,
			K_ERR_BALANCE_UPDATE_PROCESSING,
			K_ERR_BANNER_CLICK_OFFER,
			K_ERR_BANNER_NOT_PATCHED,
			K_ERR_BANNER_NOT_DEFINED,
			K_ERR_OFFER_NOT_AVAILABLE
		}

		public enum BannerSize
		{
			BANNER_SIZE_480_320_ADJUST_HEIGHT
		}

		public enum BannerEffect
		{
		}

		public enum Orientation
		{
			PORTRAIT_WALL
		}

		static readonly Noah instance = new Noah();

		public static Noah Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// A number the service sent back as the state it names; an unknown number is K_ERR_NONE.
		/// </summary>
		public static ResultState ConvertResultState(int value)
		{
			return Enum.IsDefined(typeof(ResultState), value) ? (ResultState)value : ResultState.K_ERR_NONE;
		}

		public ConnectCallback connectCallback;
		public CommitCallback commitCallback;
		public DeleteCallback deleteCallback;
		public GetPointCallback getPointCallback;
		public GUIDCallback GUIDCallback;
		public PurchasedCallback purchasedCallback;
		public UsedPointCallback usedPointCallback;
		public GetBannerViewCallback getBannerViewCallback;
		public ShowBannerViewCallback showBannerViewCallback;
		public ReviewCallback reviewCallback;
		public GetRewardViewCallback getRewardViewCallback;
		public ShowRewardViewCallback showRewardViewCallback;
		public OfferCallback offerCallback;
		public ShopCallback shopCallback;
		public NoahBannerWallViewControllerDidFnishCallback noahBannerWallViewControllerDidFnishCallback;
		public NoahOfferViewControllerDidDisappearCallback noahOfferViewControllerDidDisappearCallback;

		// With no ad service here, debug mode, suspend, resume, close and the banner and offer-wall
		// calls have nothing to act on; Connect, SetGUID and the views keep the callback they are given.
		public void SetDebugMode(bool flag)
		{
		}

		public void Connect(string consumer_key, string secret_key, string action_id, ConnectCallback callback)
		{
			connectCallback = callback;
		}

		public void Suspend()
		{
		}

		public void Resume()
		{
		}

		public void Close()
		{
		}

		/// <summary>
		/// The ID the service issues on connecting; none is issued here, so it is null.
		/// </summary>
		public string GetNoahID()
		{
			return null;
		}

		public void SetGUID(string guid, GUIDCallback callback)
		{
			if (callback != null)
			{
				GUIDCallback = callback;
			}
		}

		public void SetBannerEffect(BannerEffect effect)
		{
		}

		public void GetBannerView(BannerSize size, int x, int y, GetBannerViewCallback callback)
		{
			if (callback != null)
			{
				getBannerViewCallback = callback;
			}
		}

		public void CloseBanner()
		{
		}

		/// <summary>
		/// True when the service has an offer wall on; none is here.
		/// </summary>
		public bool GetOfferFlag()
		{
			return false;
		}

		public void Offer(string guid, Orientation orientation, OfferCallback callback)
		{
			if (callback != null)
			{
				offerCallback = callback;
			}
		}

		public void OfferFromBanner()
		{
		}
	}
}
