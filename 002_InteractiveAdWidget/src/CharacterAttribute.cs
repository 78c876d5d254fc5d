/// <summary>
/// Holds the movement and power-up tuning values for one character level, deserialized from a
/// resource, plus the summary ratings for that level.
/// </summary>
public class CharacterAttribute
{
	public float RunSpeed;
	public float SuperRunSpeedFactor;
	public float JumpHeight;
	public float UpwardSlopeSpeedFactor;
	public float DownwardSlopeSpeedFactor;
	public float EggTravelSpeed;
	public float PortalTravelSpeed;
	public float SuperRunDuration;
	public float PunchBoxPower;
	public float ShieldEffectDuration;
	public float FreezeTimeEffectDuration;
	public float FreezeTimeSpeedReductionFactor;
	public float FattifyEffectDuration;
	public float FattifyEffectSpeedReductionFactor;   
	public CharacterAttributeSummary Summary;
}
