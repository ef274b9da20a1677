/*
 * Drives the mini-game selection screen. On Start it binds the three buttons to a mini-game type,
 * starts the idle view animation and registers Entry and Exit as HomeManager's fade-in and
 * fade-out actions. A click plays the button sound, records the chosen type in
 * PlayData.SelectedMiniGameType and jumps to a selection page chosen by type.
 */
using Project.Common;

using UnityEngine;
using UnityEngine.Events;

namespace Project.Home
{

    /// <summary>
    /// ã¡ã¤ã³ç»é¢ã®ã³ã³ãã­ã¼ã©
    /// å¤è¨ãã¬ã¼ãã³ã°ã®ã²ã¼ã ã«æç¤ºãè¡ã
    /// </summary>
    public class MiniGameSelectController : PrefabObjectBase
    {
        //------------------------------------------------------------------------------------------------------------
        [SerializeField] public ToolSystem.Gfx.UguiInfoComponent m_mainView;
        [SerializeField] public ToolSystem.Gfx.LayoutUGUIButton m_phonicsButton;
        [SerializeField] public ToolSystem.Gfx.LayoutUGUIButton m_wordLineButton;
        [SerializeField] public ToolSystem.Gfx.LayoutUGUIButton m_lightningButton;
        //------------------------------------------------------------------------------------------------------------

        //------------------------------------------------------------------------------------------------------------
        private void Start()
        {
            // Each button sends a fixed type: the phonics button sends Phonics, the word line
            // button sends Sentence and the lightning button sends Lightning.
            this.m_phonicsButton.onClick.AddListener( () => { this.MiniGameButton_OnClick(PlayData.MiniGameType.Phonics);  });
            this.m_wordLineButton.onClick.AddListener(() => { this.MiniGameButton_OnClick(PlayData.MiniGameType.Sentence); });
            this.m_lightningButton.onClick.AddListener(() => { this.MiniGameButton_OnClick(PlayData.MiniGameType.Lightning); });

            // Puts the view in the st_wait_k01 state at load, before any fade action has run.
            this.m_mainView.View.StartAnimGoStop("st_wait_k01");

            // HomeManager calls these back during its fades, so the view animations follow page
            // transitions rather than only Start.
            HomeManager.Instance().SetFadeInAction(this.Entry);
            HomeManager.Instance().SetFadeOutAction(this.Exit);
        }
        //------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// ç»é¢é·ç§»ãã¿ã³æä½ã®æã«å¼ã³åºãããè¡¨ç¤ºåã
        /// </summary>
        void Entry()
        {
            this.m_mainView.View.StartAnimGoStop("st_wait_k01", "st_stop");
        }
        //------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// ç»é¢é·ç§»ãã¿ã³æä½ã®æã«å¼ã³åºãããçµäºåã
        /// </summary>
        void Exit()
        {
            this.m_mainView.View.StartAnimGoStop("go_out", "st_out");
        }
        //------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// ãã¿ã³æä»¶æã«å¼ã³åºããã¦ãã¯ã­ã¥ããããæ¡ä»¶ã«åããããå¤è¨ãã¬ã¼ãã³ã°/å¤è¨ã²ã¼ã ï¼å¾åãã«ã¼ãï¼/å¤è¨ã²ã¼ã ï¼ç¨èªã¤ã¤ãªã­ã«ï¼ ç»é¢ã«é·ç§»ãã
        /// </summary>
        private void MiniGameButton_OnClick(PlayData.MiniGameType type)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // Stored before the page jump so the next page can read which game was chosen.
            PlayData.Instance.SelectedMiniGameType = type;
            Debug.Log("ミニゲーム: " + type.ToString() + " を選択");
            // Lightning goes to MiniGameFGSelect, while Phonics and Sentence share MiniGameSelect.
            if(PlayData.MiniGameType.Lightning == type)
            {
                HomeManager.Instance().PageJump(HomeManager.PageType.MiniGameFGSelect);
            }
            else
            {
                HomeManager.Instance().PageJump(HomeManager.PageType.MiniGameSelect);
            }
        }
        //------------------------------------------------------------------------------------------------------------
    }
}
