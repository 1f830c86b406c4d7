namespace Percent
{
	/// <summary>
	/// One popup entry from the server's marketDataList. A struct, so MarketingDataLoader fills the
	/// array elements in place.
	/// </summary>
	public struct MarketData
	{
		public int gameId;
		public string storeUrl;
		public string imageUrl;
		public string iconUrl;
	}
}
