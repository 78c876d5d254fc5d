/// <summary>
/// The layouts of PopUp: OK and cancel, OK and cancel with a gem or coin price, or a message with OK only.
/// </summary>
public enum PopUpType
{
	StandardPopup,
	GemsPurchasePopup,
	CoinsPurchasePopup,
	MessagePopup
}
