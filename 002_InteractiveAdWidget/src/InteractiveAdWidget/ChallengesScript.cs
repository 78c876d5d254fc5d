/*
 * Loads every challenge from the Challenges text resource and groups them by type string. Before
 * each run, it picks challenges at random, shows them in the ChallengeItems rows, and copies their
 * goals and rewards into Settings. After the run, SetStats passes the distance and jump count to
 * each shown row and counts how many challenges were completed. DisplayChallenges must run before
 * SetStats, because it fills ChallengesToShow.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InteractiveAdWidget
{
    public class ChallengesScript : MonoBehaviour
    {
        private IDictionary<string, List<Challenge>> _DictChallenges;

        public ChallengeItem[] ChallengeItems;

        public GameObject NinJumpLogo;
        public GameObject NinJumpMiniGameLogo;

        private List<Challenge> ChallengesToShow;
        private ChallengeItem[] AddedChallengeItems = new ChallengeItem[5];
        private bool characterChallengeCompleted;
        /// <summary>
        /// On start populate the DDictChallenges dictionary
        /// </summary>
        void Awake()
        {
            TextAsset challengesAsset= (TextAsset)Resources.Load("Challenges", typeof(TextAsset));
            // The JSON root must be an object holding a "challenges" array; otherwise these casts
            // throw.
            var data = (IDictionary<string, object>) SimpleJson.SimpleJson.DeserializeObject(challengesAsset.text);
            var allChallenges = new ChallengeCollection((SimpleJson.JsonArray)data["challenges"]);
            ConvertToDictionary(allChallenges);
            characterChallengeCompleted = LocalStorage.Instance.GetBool(CHARACTER_CHALLENGE_COMPLETED);
        }

        private const string CHARACTER_CHALLENGE_COMPLETED = "CharacterChallengeCompleted";

        private void ConvertToDictionary(ChallengeCollection allChallenges)
        {
            _DictChallenges = new Dictionary<string, List<Challenge>>();
            foreach (var c in allChallenges)
            {
                List<Challenge> list = null;
                // Challenges are grouped by the raw type string, so challenges with an unknown
                // type still get their own list under that string.
                if (_DictChallenges.ContainsKey(c.TypeString))
                {
                    list = _DictChallenges[c.TypeString];
                }

                if (list == null)
                    list = new List<Challenge>();

                list.Add(c);
                _DictChallenges[c.TypeString] = list;
            }
        }

        public void DisplayChallenges()
        {
            LocalStorage.Instance.SetBool("CharacterChallengeJUSTCompleted", false);
            characterChallengeCompleted = true;
            System.Array.Clear(AddedChallengeItems, 0, AddedChallengeItems.Length);
            if (ChallengesToShow != null && ChallengesToShow.Count > 0)
            {
                ChallengesToShow.Clear();
                ChallengesToShow = null;
            }
            foreach (var ci in this.ChallengeItems)
            {
                ci.Clear();
            }
            ChallengesToShow = new List<Challenge>();

            if (!characterChallengeCompleted)
            {
                var list = _DictChallenges[Challenge.JsonKeyCharacter];
                if (list != null && list.Count > 0)
                {
                    // Integer Random.Range leaves out its maximum, so this gives 1..Count, and the
                    // decrement turns it into a valid index; with 3 challenges, 1..3 becomes 0..2.
                    int index = Random.Range(1, list.Count + 1);
                    index--;
                    ChallengesToShow.Add(list[index]);
                }
            }

            // A run challenge is added only when no character challenge was, so at most one
            // distance challenge and one jump challenge are shown.
            if (ChallengesToShow.Count == 0)
            {

                // The indexer throws KeyNotFoundException if no run challenge was loaded; the same
                // holds for the jump lookup below.
                var list = _DictChallenges[Challenge.JsonKeyRun];
                if (list != null && list.Count > 0)
                {
                    int index = Random.Range(1, list.Count + 1);
                    index--;
                    ChallengesToShow.Add(list[index]);
                }
            }

            var jumpChallenges = _DictChallenges[Challenge.JsonKeyJump];
            if (jumpChallenges != null && jumpChallenges.Count > 0)
            {
                int index = Random.Range(1, jumpChallenges.Count + 1);
                index--;
                ChallengesToShow.Add(jumpChallenges[index]);
            }
            // Row i shows challenge i, so ChallengeItems needs at least as many rows as there are
            // challenges chosen.
            for (int i = 0; i < ChallengesToShow.Count; i++)
            {
                var challenge = ChallengesToShow[i];
                if (challenge.Type == Challenge.ChallengeType.CHARACTER)
                {
                    Settings.ChallengeCoverDistance = challenge.TargetNumber;
                    Settings.isCharacterChallengeVisible = true;
                }

                if (challenge.Type == Challenge.ChallengeType.RUN)
                {
                    Settings.ChallengeCoverDistance = challenge.TargetNumber;
                    Settings.RewardValueForCoverDistance = challenge.RewardValue;
                }

                if (challenge.Type == Challenge.ChallengeType.JUMP)
                {
                    Settings.ChallengeBonusRun = challenge.TargetNumber;
                    Settings.RewardValueForBonusRun = challenge.RewardValue;
                }

                var ci = this.ChallengeItems[i];
                ci.DisplayChallenge(challenge);
                AddedChallengeItems[i] = ci;
            }
        }

        public void SetStats(float distance, int jumps, out int numberOfCompletedChallenges)
        {
            numberOfCompletedChallenges = 0;
            // ChallengesToShow is still null until DisplayChallenges has run, so calling this
            // first throws.
            for (int i = 0; i < ChallengesToShow.Count; i++)
            {
                var challenge = ChallengesToShow[i];
                var ci = ChallengeItems[i];
                // Rewards are granted inside this call, so every SetStats call grants them again.
                ci.ShowChallengeStatus(distance, jumps);
                // Only the check that matches the challenge's type can succeed, so || counts run,
                // character and jump challenges; for example, a run goal of 500 counts once the
                // distance is at least 500. Kill challenges are never counted here.
                var completed = challenge.ReachedGoalForDistance(distance) || challenge.ReachedGoalForJumps(jumps);
                if (completed)
                    numberOfCompletedChallenges++;
            }
        }
    }
}
