/// <summary>
/// Three whole-number ratings summarizing a character level's attributes.
/// </summary>
public class CharacterAttributeSummary
{
    public int Speed;
    public int Power;
    public int Resilience;
}
