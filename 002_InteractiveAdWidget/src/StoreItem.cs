using System.Xml.Serialization;

/// <summary>
/// An in-app store item, read from the "Store" resource: a pack of gems with its name, text, icon and
/// price in dollars.
/// </summary>
public class StoreItem
{
	public string ProductId;
	public string Name;
	public string Description;
	public string Image;
	public int Quantity;

	[XmlElement("DefaultPrice")]
	public string _DefaultPrice;

	// The store gives no price of its own here, so the catalogue's price is the one shown.
	[XmlIgnore]
	public string CurrentPrice
	{
		get { return _DefaultPrice; }
	}
}
