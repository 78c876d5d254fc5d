/// <summary>
/// What an offer asks of the player for its free character: a Facebook login, inviting friends, or
/// connecting with friends on Facebook (shown only while signed out).
/// </summary>
public enum OfferType
{
	FacebookLogin,
	FacebookInvite,
	FBFriendLocal
}
