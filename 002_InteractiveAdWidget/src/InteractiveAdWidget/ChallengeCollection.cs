/*
 * Builds the collection from a JSON array, turning each element into a Challenge.
 */
using SimpleJson;

namespace InteractiveAdWidget
{
    public class ChallengeCollection : BaseCollection<Challenge>
    {
        public ChallengeCollection(JsonArray challenges)
            : base(challenges, d => new Challenge(d))
            { }
    }
}
