// Stand-in for the Noah SDK's NoahPlugin namespace: the callback types that Noah.Instance keeps.
using System.Collections;

namespace NoahPlugin
{
	public delegate void ConnectCallback(Hashtable hashTable);
	public delegate void CommitCallback(Hashtable hashTable);
	public delegate void DeleteCallback(Hashtable hashTable);
	public delegate void GetPointCallback(Hashtable hashTable);
	public delegate void GUIDCallback(Hashtable hashTable);
	public delegate void PurchasedCallback(Hashtable hashTable);
	public delegate void UsedPointCallback(Hashtable hashTable);
	public delegate void GetBannerViewCallback(Hashtable hashTable);
	public delegate void ShowBannerViewCallback(Hashtable hashTable);
	public delegate void ReviewCallback(Hashtable hashTable);
	public delegate void GetRewardViewCallback(Hashtable hashTable);
	public delegate void ShowRewardViewCallback(Hashtable hashTable);
	public delegate void OfferCallback(Hashtable hashTable);
	public delegate void ShopCallback(Hashtable hashTable);
	public delegate void NoahBannerWallViewControllerDidFnishCallback(string arg);
	public delegate void NoahOfferViewControllerDidDisappearCallback(string arg);
}
