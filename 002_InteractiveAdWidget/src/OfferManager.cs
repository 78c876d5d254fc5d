using System.Collections.Generic;

/// <summary>
/// The free-character offers, in order: the first one not taken whose character the player does not
/// own is the valid offer. A login offer means nothing to a player already signed in.
/// </summary>
public class OfferManager
{
	static readonly List<OfferItem> _Offers = new List<OfferItem>()
	{
		new OfferItem() { Type = OfferType.FacebookLogin, CharacterNameToOffer = "Pirate", Description = "Connect with Facebook and get Pirate for free!" },
		new OfferItem() { Type = OfferType.FacebookInvite, CharacterNameToOffer = "Early Charlie", Description = "Invite 3 friends and get Early Charlie for free!" }
	};

	public static OfferItem ValidOffer
	{
		get
		{
			return Util.FirstOrDefault(_Offers, o => !o.IsConsumed && !PlayerProfile.IsCharacterPurchased(o.CharacterNameToOffer)
				&& !(o.Type == OfferType.FacebookLogin && GameManager.Instance.Facebook.IsLoggedIn));
		}
	}

	public static bool IsOfferPresent
	{
		get { return ValidOffer != null; }
	}
}
