/// <summary>
/// What the AI decides to do with a power it holds; the power table gives no decision yet.
/// </summary>
public class PowerDecision
{
}
