/*
 * Connects the game to the Noah plugin and relays its native results back into C#. Start applies
 * the debug flag, registers this object's private handlers on the Noah.Instance singleton and
 * connects with the static keys, while pause and resume suspend and reconnect. Native results
 * arrive as JSON strings on the public On* methods, which decode them into a Hashtable and forward
 * them to whatever delegate is registered, logging a warning if none is. The handlers parse the
 * "result" code into a Noah.ResultState; a successful connect passes the plugin's ID to
 * DataManager.accessor.sendNoahID when the session has none and sets the user's GUID, a commit
 * stores offerActionID, and a delete reconnects.
 */
using UnityEngine;
using System.Collections;
using System;
using NoahPlugin;

namespace NoahUnity
{
	public class NoahHandler : MonoBehaviour ,NoahHandlerInterface
	{
		#region Noah

		/// <summary>
		/// These three values go to every Connect call: in Start, on resume and after a successful
		/// delete.
		/// </summary>
		public static string consumer_key = "YOUR_CONSUMER_KEY";
		public static string secret_key = "YOUR_SECRET_KEY";
		public static string action_id = "YOUR_ACTION_ID";

		/// <summary>
		/// Holds the action_id of the latest successful commit and is emptied when the offer is
		/// closed; it starts empty.
		/// </summary>
		public static string offerActionID = string.Empty;
		
		/// <summary>
		/// Static so the value can be set before this object starts; the setter pushes it to the
		/// plugin at once and Start pushes it again.
		/// </summary>
		static bool noahDebug = false;
		public static bool NoahDebug {
			get {
				return noahDebug;
			}
			set {
				noahDebug = value;
				Noah.Instance.SetDebugMode (noahDebug);
			}
		}

		public void Awake ()
		{
			
			// Keeps this object across scene loads, since the delegates registered in Start point
			// at its methods.
			DontDestroyOnLoad (this.gameObject);
		}

		private void ConnectCallBack (System.Collections.Hashtable hashTable)
		{
			// A null table, which OnConnect passes when the JSON does not decode to a Hashtable,
			// is ignored.
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			// The result comes as text; int.Parse throws FormatException on a non-numeric value
			// before ConvertResultState maps the number.
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				// Only a session whose sid is not "INVALID" is linked; the ID is sent just when
				// session.noahID is still null, and the GUID is set from the uid either way.
				if( DataManager.session.sid != "INVALID" ){
					if( DataManager.session.noahID == null ){
						DataManager.accessor.sendNoahID( delegate(DP_RESULT res){
						}, Noah.Instance.GetNoahID());	
					}
					// Set on every successful connect, so it repeats after each resume and each
					// successful delete.
					Noah.Instance.SetGUID( DataManager.session.uid.ToString(), null );
				}
				break;
			}
			}
		}
		
		private void CommitCallBack (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			// Missing keys leave the strings empty, and the length check below then drops the
			// message before any parsing, leaving offerActionID untouched.
			string value = string.Empty;
			if (hashTable.Contains ("result"))
				value = hashTable ["result"].ToString ();
			
			string actionId = string.Empty;
			if (hashTable.Contains ("action_id"))
				actionId = hashTable ["action_id"].ToString ();

			if (value.Length == 0 || actionId.Length == 0)
				return;
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				// A closed offer clears the stored action ID, so readers of offerActionID see an
				// empty string again.
				offerActionID = string.Empty;

				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				offerActionID = actionId;

				break;
			}
			// K_ERR_NONE and an invalid parameter leave offerActionID as it was.
			case Noah.ResultState.K_ERR_NONE:
			{
				break;
			}
			}
		}
		
		private void DeleteCallBack (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				// A successful delete reconnects with the same keys, which runs ConnectCallBack
				// again and resends the ID and GUID if the session allows.
				Noah.Instance.Connect( consumer_key, secret_key, action_id, new NoahPlugin.ConnectCallback(ConnectCallBack));
				break;
			}
			}
		}

		private void GetPointCallBack (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			string value = string.Empty;
			if (hashTable.Contains ("result"))
				value = hashTable ["result"].ToString ();
			
			string point = string.Empty;
			if (hashTable.Contains ("point"))
				point = hashTable ["point"].ToString ();
			
			// Returns before parsing unless both "result" and "point" are present and non-empty.
			if (value.Length == 0 || point.Length == 0)
				return;
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{

				break;
			}
			}
		}
		
		/// <summary>
		/// Receives replies that OnGUID routes through the GUIDCallback delegate assigned in Start.
		/// </summary>
		private void GUIDCallBack (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}
			}
		}
		
		private void PurchasedCallBack (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}
			}
		}
		
		private void UsedPointCallBack (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}
			
			// Point spending adds two balance results to the shared codes: not enough balance, and
			// an update still being processed.
			case Noah.ResultState.K_ERR_BALANCE_INSUFFICIENT:
			{
				break;
			}
			case Noah.ResultState.K_ERR_BALANCE_UPDATE_PROCESSING:
			{
				break;
			}
			
			}
		}


		/// <summary>
		/// Start registers this one method for both the get and the show banner delegates, so
		/// OnBannerView can run it twice for one message.
		/// </summary>
		private void GetBannerViewCallback (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}
			case Noah.ResultState.K_ERR_BANNER_CLICK_OFFER:
			{
				break;
			}
			case Noah.ResultState.K_ERR_BANNER_NOT_PATCHED:
			{
				break;
			}
			case Noah.ResultState.K_ERR_BANNER_NOT_DEFINED:
			{
				break;
			}
			}
		}

		/// <summary>
		/// Takes the same banner-offer codes as the banner handler, except not-defined.
		/// </summary>
		private void ReviewCallback (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}
			case Noah.ResultState.K_ERR_BANNER_CLICK_OFFER:
			{
				break;
			}
			case Noah.ResultState.K_ERR_BANNER_NOT_PATCHED:
			{
				break;
			}
			}
		}

		/// <summary>
		/// Like the banner handler, it serves both the get and the show reward delegates and can
		/// run twice per OnRewardView message.
		/// </summary>
		private void GetRewardViewCallback (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_INVALID_PARAM:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_CLOSE:
			{
				break;
			}
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}
			}
		}

		/// <summary>
		/// Only success and offer-not-available have cases; any other code passes through the
		/// switch.
		/// </summary>
		private void OfferCallback (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}
			case Noah.ResultState.K_ERR_OFFER_NOT_AVAILABLE:
			{
				break;
			}
			}
		}

		/// <summary>
		/// Same two cases as OfferCallback, for shop results.
		/// </summary>
		private void ShopCallback (System.Collections.Hashtable hashTable)
		{
			if (hashTable == null)
				return;
			
			if (!hashTable.Contains ("result"))
				return;
			
			string value = hashTable ["result"].ToString ();
			
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			switch (result) {
			case Noah.ResultState.K_ERR_NOAH_SUCCESS:
			{
				break;
			}

			case Noah.ResultState.K_ERR_OFFER_NOT_AVAILABLE:
			{
				break;
			}
				
			}
		}

		/// <summary>
		/// Receives the native string as is, with no JSON decoding, from
		/// NoahBannerWallViewControllerDidFnish.
		/// </summary>
		private void NoahBannerWallViewControllerDidFnishCallback (string arg)
		{
		}
		private void NoahOfferViewControllerDidDisappearCallback (string arg)
		{
		}
		#endregion
		
		/// <summary>
		/// Delegates are assigned before Connect so any reply it triggers already finds its
		/// handler; the connect handler itself is passed to Connect instead of assigned here.
		/// </summary>
		public void Start ()
		{
			Noah.Instance.SetDebugMode (noahDebug);

			Noah.Instance.commitCallback = new NoahPlugin.CommitCallback (CommitCallBack);
			Noah.Instance.deleteCallback = new NoahPlugin.DeleteCallback (DeleteCallBack);
			Noah.Instance.getPointCallback = new NoahPlugin.GetPointCallback (GetPointCallBack);
			Noah.Instance.GUIDCallback = new NoahPlugin.GUIDCallback (GUIDCallBack);
			Noah.Instance.purchasedCallback = new NoahPlugin.PurchasedCallback (PurchasedCallBack);
			Noah.Instance.usedPointCallback = new NoahPlugin.UsedPointCallback (UsedPointCallBack);
			Noah.Instance.getBannerViewCallback = new NoahPlugin.GetBannerViewCallback (GetBannerViewCallback);
			Noah.Instance.showBannerViewCallback = new NoahPlugin.ShowBannerViewCallback (GetBannerViewCallback);
			Noah.Instance.reviewCallback = new NoahPlugin.ReviewCallback (ReviewCallback);
			Noah.Instance.getRewardViewCallback = new NoahPlugin.GetRewardViewCallback (GetRewardViewCallback);
			Noah.Instance.showRewardViewCallback = new NoahPlugin.ShowRewardViewCallback (GetRewardViewCallback);
			Noah.Instance.offerCallback = new NoahPlugin.OfferCallback (OfferCallback);
			Noah.Instance.shopCallback = new NoahPlugin.ShopCallback (ShopCallback);
			Noah.Instance.noahBannerWallViewControllerDidFnishCallback = new NoahPlugin.NoahBannerWallViewControllerDidFnishCallback (NoahBannerWallViewControllerDidFnishCallback);
			Noah.Instance.noahOfferViewControllerDidDisappearCallback = new NoahPlugin.NoahOfferViewControllerDidDisappearCallback (NoahOfferViewControllerDidDisappearCallback);
			
			
			Noah.Instance.Connect( consumer_key, secret_key, action_id, new NoahPlugin.ConnectCallback(ConnectCallBack));
			
		}
		
		/// <summary>
		/// flag is true when pausing: the banner is closed before the plugin is suspended. On
		/// resume the plugin is resumed first, then reconnected so ConnectCallBack can relink the
		/// session.
		/// </summary>
		public void OnApplicationPause (bool flag)
		{
			if (flag) {
				Noah.Instance.CloseBanner ();
				Noah.Instance.Suspend ();
			} else {
				Noah.Instance.Resume ();

				Noah.Instance.Connect( consumer_key, secret_key, action_id,new NoahPlugin.ConnectCallback(ConnectCallBack));
				
			}
		}
		
		/// <summary>
		/// Suspends and then closes the plugin when this persistent object is destroyed.
		/// </summary>
		public void OnDestroy ()
		{
			Noah.Instance.Suspend ();
			Noah.Instance.Close ();
		}
		
		public void On15minutes ()
		{
		}
		
		
		public void OnCommit (string arg)
		{
			// Every On* method follows this pattern: decode the JSON, forward to the current
			// delegate, else warn. A result that is not a JSON object becomes null, which the
			// handlers set in Start ignore.
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.commitCallback != null) {
				Noah.Instance.commitCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined commitCallback");
			}
		}
		
		public void OnConnect (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			// connectCallback is never assigned in this class; only the handler passed to Connect
			// is supplied here.
			if (Noah.Instance.connectCallback != null) {
				Noah.Instance.connectCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined connectCallback");
			}
		}

		public void OnDelete (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.deleteCallback != null) {
				Noah.Instance.deleteCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined deleteCallback");
			}
		}

		public void OnGetPoint (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.getPointCallback != null) {
				Noah.Instance.getPointCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined getPointCallback");
			}
		}
		
		public void OnGUID (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.GUIDCallback != null) {
				Noah.Instance.GUIDCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined GUIDCallback");
			}
		}
		
		public void OnPurchased (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.purchasedCallback != null) {
				Noah.Instance.purchasedCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined purchasedCallback");
			}
		}
		
		public void OnUsedPoint (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.usedPointCallback != null) {
				Noah.Instance.usedPointCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined usedPointCallback");
			}
		}
		
		public void OnBannerView (string arg)
		{
			// The same table goes to the get delegate and then the show delegate; each is checked
			// and warned about separately.
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.getBannerViewCallback != null) {
				Noah.Instance.getBannerViewCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined getBannerViewCallback");
			}
			
			if (Noah.Instance.showBannerViewCallback != null) {
				Noah.Instance.showBannerViewCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined showBannerViewCallback");
			}
		}
		
		public void OnReview (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.reviewCallback != null) {
				Noah.Instance.reviewCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined reviewCallback");
			}
		}
		
		
		public void OnRewardView (string arg)
		{
			// Mirrors OnBannerView for reward views: get delegate first, then show.
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.getRewardViewCallback != null) {
				Noah.Instance.getRewardViewCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined getRewardViewCallback");
			}
			
			if (Noah.Instance.showRewardViewCallback != null) {
				Noah.Instance.showRewardViewCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined showRewardViewCallback");
			}
		}
		
		public void OnOffer (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.offerCallback != null) {
				Noah.Instance.offerCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined offerCallback");
			}
		}
		
		// when clicked to offer in banner.
		public void OnBannerClickOfferUnity (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			
			string value = hashTable ["result"].ToString ();
			Noah.ResultState result = Noah.ConvertResultState (int.Parse (value));
			// Only a success result opens the offer through OfferFromBanner; other results are
			// dropped.
			if (result == Noah.ResultState.K_ERR_NOAH_SUCCESS) {
				Noah.Instance.OfferFromBanner ();
			}
		}
		
		public void OnShop (string arg)
		{
			Hashtable hashTable = NewJSON.JsonDecode (arg) as Hashtable;
			if (Noah.Instance.shopCallback != null) {
				Noah.Instance.shopCallback (hashTable);
			} else {
				Debug.LogWarning ("Undefined shopCallback");
			}
		}
		
		public void NoahBannerWallViewControllerDidFnish (string arg)
		{
			// Unlike the On* methods, the string is forwarded without JSON decoding.
			if (Noah.Instance.noahBannerWallViewControllerDidFnishCallback != null) {
				Noah.Instance.noahBannerWallViewControllerDidFnishCallback (arg);
			} else {
				Debug.LogWarning ("Undefined noahBannerWallViewControllerDidFnishCallback");
			}
		}
		
		public void NoahOfferViewControllerDidDisappear (string arg)
		{
			// Same raw-string forwarding for the offer view closing.
			if (Noah.Instance.noahOfferViewControllerDidDisappearCallback != null) {
				Noah.Instance.noahOfferViewControllerDidDisappearCallback (arg);
			} else {
				Debug.LogWarning ("Undefined noahOfferViewControllerDidDisappearCallback");
			}
		}
	}
}
