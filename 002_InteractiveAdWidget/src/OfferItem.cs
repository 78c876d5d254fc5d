/// <summary>
/// An offer of a free character; once taken (ConsumeOffer) the character is the player's and the offer
/// is gone (LocalStorage).
/// </summary>
public class OfferItem
{
	public OfferType Type;
	public string CharacterNameToOffer;
	public string Description;

	public Character CharacterToOffer
	{
		get { return CharacterManager.GetCharacterByName(CharacterNameToOffer); }
	}

	public bool IsConsumed
	{
		get { return LocalStorage.Instance.GetBool("offer_consumed_" + Type); }
	}

	public void ConsumeOffer()
	{
		LocalStorage.Instance.SetBool("offer_consumed_" + Type, true);
		if (CharacterToOffer != null)
			PlayerProfile.AddCharacterToInventory(CharacterToOffer);
	}
}
