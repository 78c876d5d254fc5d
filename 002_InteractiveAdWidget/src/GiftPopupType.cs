/// <summary>
/// What the friends gift popup does: ask friends for energy, accept the gifts they sent, or send them
/// the energy they asked for.
/// </summary>
public enum GiftPopupType
{
	RequestGift,
	AcceptGift,
	SendGift
}
