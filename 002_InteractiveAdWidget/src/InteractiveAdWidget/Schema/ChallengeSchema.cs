/*
 * Names the short JSON keys of a challenge record: type, goal, reward type and reward value.
 */
namespace InteractiveAdWidget.Schema
{
    public class ChallengeSchema : BaseSchema
    {
        public const string ChallengeType = "ct";
        public const string Goal = "g";
        public const string RewardType = "rt";
        public const string RewardValue = "r";
    }
}
