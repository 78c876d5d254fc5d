/*
 * Shows one challenge in a UI row. After a run, it ticks the row and grants the reward, or shows
 * how far the player fell short. DisplayChallenge must run first, because it stores the challenge
 * that ShowChallengeStatus checks.
 */
using UnityEngine;

namespace InteractiveAdWidget
{
    public class ChallengeItem : MonoBehaviour
    {
        public UILabel Label;
        public UISprite TickMark;
        public UILabel MissedByLabel;
        public UISprite RewardItem;
        public UILabel RewardValueLabel;

        private Challenge _challenge;
        // Use this for initialization

        void Start()
        { }

        public void DisplayChallenge(Challenge c)
        {
            _challenge = c;
            Label.text = c.Text;
            TickMark.enabled = false;

            if (c.Type == Challenge.ChallengeType.CHARACTER)
            {
                // A character challenge rewards a character, so the row shows that sprite and no
                // number.
                RewardItem.spriteName = "EarlyCharlie";
                RewardValueLabel.text = string.Empty;
            }
            else
            {
                RewardValueLabel.text = string.Empty + c.RewardValue;
                RewardItem.spriteName = "hud_coin";
                RewardItem.MakePixelPerfect();
            }
        }

        public void ShowChallengeStatus(float distance, int jumps)
        {
            string missedByTextDistance;
            // This needs a starting value because the || below short-circuits: when the distance
            // goal is reached, the jump check never runs and never assigns this out value.
            string missedbyTextJumps = null;

            var reached = _challenge.ReachedGoalForDistance(distance, out missedByTextDistance) || _challenge.ReachedGoalForJumps(jumps, out missedbyTextJumps);

            if (reached)
            {
                TickMark.enabled = true;

                if (_challenge.Type == Challenge.ChallengeType.CHARACTER)
                {
                    // Both flags are stored here; ChallengesScript.DisplayChallenges clears the
                    // JUST flag again the next time it runs.
                    LocalStorage.Instance.SetBool("CharacterChallengeCompleted", true);
                    LocalStorage.Instance.SetBool("CharacterChallengeJUSTCompleted", true);
                    var newCharacter = CharacterManager.GetCharacterByName("Early Charlie");
                    PlayerProfile.AddCharacterToInventory(newCharacter);
                }
                else
                {
                    // Coins are added on every call that finds the goal reached.
                    PlayerProfile.Coins += _challenge.RewardValue;
                }
            }
            else
            {
                // For a KILL challenge, the missed-by label is left unchanged.
                if (_challenge.Type == Challenge.ChallengeType.CHARACTER || _challenge.Type == Challenge.ChallengeType.RUN)
                    MissedByLabel.text = missedByTextDistance;
                else if (_challenge.Type == Challenge.ChallengeType.JUMP)
                    MissedByLabel.text = missedbyTextJumps;
            }
        }

        public void Clear()
        {
            Label.text = string.Empty;
            TickMark.enabled = false;
            MissedByLabel.text = string.Empty;
        }
    }
}
