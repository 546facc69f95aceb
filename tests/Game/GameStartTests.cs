using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using FENREVIA.D2D.Screen.Sprite;
using Xunit;
using ZGDKWIN;

namespace Tests.Game
{
    [Collection("ZGLOBAL")]
    public class GameStartTests
    {
        [Fact]
        public void Boot_ShowsLoadingPercents_ThenTheMainMenuWithItsFiveButtons()
        {
            List<string> percents = new List<string>();
            SSpriteEntity[] buttons = null;
            GameRun run = GameRun.Play(600, r =>
            {
                if (S.GR._LoadPercentTextLabel != null && !percents.Contains(S.GR._LoadPercentTextLabel.textContent))
                    percents.Add(S.GR._LoadPercentTextLabel.textContent);
                if (!GameRun.InMenu(r)) return false;
                buttons = S.DM._SpriteMngr._Entities.Values.Where(s => s.visible && s.posY == 620).OrderBy(s => s.posX).ToArray();
                return true;
            });

            Assert.Equal(new[] { "LOADING 0%", "LOADING 20%", "LOADING 40%", "LOADING 50%", "LOADING 60%", "LOADING 80%", "LOADING 100%" }, percents);
            Assert.Null(S.GR._LoadPercentTextLabel);
            Assert.Equal(new float[] { 102, 266, 430, 594, 758 }, buttons.Select(b => b.posX));
            Assert.Equal(new[] { 2, 0, 0, 0, 0 }, buttons.Select(b => b.SetTextureContentIndex));
        }
    
        // The menu's own input: arrows move the selection between Campaign and Quit, Enter or a click activates it
        [Theory]
        [InlineData("Enter", GameState.PlayingCampaign)]
        [InlineData("Right Enter", GameState.MainMenu)]
        [InlineData("Click", GameState.MainMenu)]
        public void MainMenu_CampaignLeavesTheMenu_QuitClosesTheGame(string input, GameState expected)
        {
            List<System.Func<GameRun, bool>> steps = new List<System.Func<GameRun, bool>> { GameRun.InMenu };
            if (input == "Click") steps.Add(GameRun.Click(758 + 82, 620 + 64));
            else steps.AddRange(input.Split(' ').Select(k => GameRun.Tap((Keys)System.Enum.Parse(typeof(Keys), k))));
            bool menuShown = true;
            steps.Add(r => { menuShown = S.DM._SpriteMngr._Entities.Values.Any(s => s.visible && s.posY == 620); return r.Game._GameState == GameState.PlayingCampaign; });
            GameRun run = GameRun.Play(900, steps.ToArray());

            Assert.Equal(expected, run.Game._GameState);
            Assert.Equal(expected == GameState.MainMenu, run.ExitedByGame);
            if (expected == GameState.PlayingCampaign) Assert.False(menuShown);
        }
    }
}
