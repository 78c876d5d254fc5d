/*
 * Wraps one challenge record read from a JSON dictionary. It exposes the challenge's type, goal
 * and reward, builds the display text, and checks a run's distance, jump count or kill count
 * against the goal. Each check passes only when the challenge has the matching type. When a check
 * fails, it also builds a "fell short" message from the goal minus the value.
 */
using System.Collections.Generic;

namespace InteractiveAdWidget
{
    public class Challenge : BaseModel
    {
        public const string JsonKeyCharacter = "character";
        public const string JsonKeyRun = "run";
        public const string JsonKeyJump = "jump";
        public const string JsonKeyKill = "kill";

        public enum ChallengeType
        {
            UNKNOWN = -1,
            RUN = 1,
            JUMP = 2,
            KILL = 3,
            CHARACTER = 4,
        };

        public Challenge(IDictionary<string, object> document) : base(document) { }

        public string TypeString { get { return this.GetString("ct"); } }

        /// <summary>
        /// Maps the raw type string to the enum; any other string, or a missing one, gives UNKNOWN.
        /// </summary>
        public ChallengeType Type
        {
            get
            {
                if (this.TypeString == Challenge.JsonKeyRun)
                    return ChallengeType.RUN;
                else if (this.TypeString == Challenge.JsonKeyJump)
                    return ChallengeType.JUMP;
                else if (this.TypeString == Challenge.JsonKeyKill)
                    return ChallengeType.KILL;
                else if (this.TypeString == Challenge.JsonKeyCharacter)
                    return ChallengeType.CHARACTER;

                return ChallengeType.UNKNOWN;
            }
        }

        public int TargetNumber { get { return this.GetInt("g"); } }
        public string Text
        {
            get
            {
                // RUN and CHARACTER share the distance wording, so a goal of 500 gives "Run 500
                // meters."; any other type gives an empty string.
                if (this.Type == ChallengeType.RUN || this.Type == ChallengeType.CHARACTER)
                    return "Run " + this.TargetNumber + " meters.";
                else if (this.Type == ChallengeType.JUMP)
                    return string.Format(this.TargetNumber + " Bonus Run");
                else if (this.Type == ChallengeType.KILL)
                {
                    // Uses singular wording for exactly one: a goal of 1 gives "Kill 1 enemy.",
                    // and a goal of 3 gives "Kill 3 enemies."
                    var enemies = this.TargetNumber == 1 ? "1 enemy." : this.TargetNumber + " enemies.";
                    return string.Format("Kill {0}", enemies);
                }
                else
                    return string.Empty;
            }
        }
        public int RewardValue { get { return this.GetInt("r"); } }

        public bool ReachedGoalForDistance(float value)
        {
            // The out text is thrown away; only the result is returned.
            string missedByText;
            return ReachedGoalForDistance(value, out missedByText);
        }

        public bool ReachedGoalForDistance(float value, out string missedByText)
        {
            // A challenge that is not RUN or CHARACTER is never reached here, whatever the value.
            var reached = (this.Type == ChallengeType.RUN || this.Type == ChallengeType.CHARACTER) && value >= this.TargetNumber;
            missedByText = string.Empty;
            if (!reached)
            {
                var missedBy = this.TargetNumber - value;
                // Shortfalls under one meter show two decimals, and larger ones are rounded: goal
                // 500 with 499.5 shows 0.50, and goal 500 with 300 shows 200.
                if (missedBy < 1)
                    missedByText = string.Format("You fell short by {0:0.00} meters", missedBy);
                else
                    missedByText = string.Format("You fell short by {0:0} meters", missedBy);
            }
            return reached;
        }

        public bool ReachedGoalForJumps(int value)
        {
            string missedByText;
            return ReachedGoalForJumps(value, out missedByText);
        }

        public bool ReachedGoalForJumps(int value, out string missedByText)
        {
            var reached = (this.Type == ChallengeType.JUMP) && (value >= this.TargetNumber);
            var missedBy = this.TargetNumber - value;
            missedByText = string.Empty;

            if (!reached)
                missedByText = string.Format("You fell short by {0} jump{1}", missedBy, (missedBy == 1 ? string.Empty : "s"));
            return reached;
        }

        public bool ReachedGoalForKills(int value)
        {
            string missedByText;
            return ReachedGoalForKills(value, out missedByText);
        }

        public bool ReachedGoalForKills(int value, out string missedByText)
        {
            var reached = (this.Type == ChallengeType.KILL) && (value >= this.TargetNumber);
            var missedBy = this.TargetNumber - value;
            missedByText = string.Empty;
            if (!reached)
                missedByText = string.Format("{0} {1} left to kill.", missedBy, (missedBy == 1 ? "enemy" : "enemies"));
            return reached;
        }
    }
}
