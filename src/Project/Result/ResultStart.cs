/*
 * Picks one result-screen prefab for the current play and instantiates it under "uGuiCanvas/Main".
 * The checks are tried in order: guild quest, then training role-play OPPT, then mini game with
 * Lightning apart from the rest, and otherwise the quest result. When a debug result effect is
 * set, DebugResult first writes made-up StudyEnd data and switches the category to the Lightning
 * mini game, so the Lightning prefab is chosen unless the guild-quest flag is also set.
 */
using UnityEngine;
using Project.Common;

namespace Project.Result
{    
    public class ResultStart : MonoBehaviour
    {
        void Start()
        {
            // Runs before the branch because DebugResult changes the category and mini-game type
            // that the branch reads.
            if(PlayData.Instance.isResultEffectDebug != PlayData.ResultEffect.non)
            {
                DebugResult();
            }

            // The guild flag is checked first, so it wins over every category setting.
            if(PlayData.Instance.isPlayGuildQuest)
            {
                // Requires the scene to contain uGuiCanvas/Main; if Find returns null, reading
                // transform throws.
                ResourceAccessor.GetPrefab("root_guild_result_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            } 
            else  if (PlayData.Instance.SelectedCategory == PlayData.Category.Training
                && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay
                && PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
            {
                ResourceAccessor.GetPrefab("root_oppt_result_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            }
            else if(PlayData.Instance.SelectedCategory == PlayData.Category.MiniGame)
            {
                if(PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Lightning)
                {
                    ResourceAccessor.GetPrefab("root_minigame_result2_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
                }
                else
                {
                    ResourceAccessor.GetPrefab("root_minigame_result_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
                }
            }
            else
            {
                ResourceAccessor.GetPrefab("root_quest_result_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            }
        }

        /// <summary>
        /// Fills PlayData.StudyEnd with fake results whose evaluations all come from the selected
        /// debug effect.
        /// </summary>
        private void DebugResult()
        {
            Debug.Log("デバッグ用リザルト画面");

            var result = new StudyEnd();
            // The upper bound of the integer Range is exclusive, so this gives 1 to 3, and the
            // item numbers below give 0 to 99.
            result.lpt = Random.Range(1, 4);
            result.middleItemNo = Random.Range(0, 100);
            result.middleItemName = "Debug";
            result.smallItemNo = Random.Range(0, 100);
            result.smallItemName = "演出確認用";
            // Each evaluation takes the enum's integer value directly.
            result.pronunciationEval = (int)PlayData.Instance.isResultEffectDebug;
            result.impressionEval = (int)PlayData.Instance.isResultEffectDebug;
            result.fluencyEval = (int)PlayData.Instance.isResultEffectDebug;
            result.talkEval = (int)PlayData.Instance.isResultEffectDebug;
            result.judgement = (int)PlayData.Instance.isResultEffectDebug;
            // Overwrites the judgement set just above for the listed ranks, for example RankA and
            // RankB both become 2; any other effect keeps its enum value.
            switch (PlayData.Instance.isResultEffectDebug)
            {
                case PlayData.ResultEffect.RankS:
                    result.judgement = 1;
                    break;
                case PlayData.ResultEffect.RankA:
                case PlayData.ResultEffect.RankB:
                    result.judgement = 2;
                    break;
                case PlayData.ResultEffect.RankC:
                case PlayData.ResultEffect.RankD:
                    result.judgement = 3;
                    break;
                case PlayData.ResultEffect.Skip:
                    result.judgement = 4;
                    break;
            }
            // Fixed reward of 100 points with type 1 and no experience or level-up.
            var reward = new Reward();
            reward.itemType = 1;
            reward.pointType = 1;
            reward.pointNum = 100;
            result.reward = reward;
            result.getExp = 0;
            result.isLevelUp = 0;
            result.levelUpReward = new LevelUpReward();

            PlayData.Instance.StudyEnd = result;

            PlayData.Instance.SelectedCategory = PlayData.Category.MiniGame;
            PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Lightning;
        }
    }
}
