using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FENREVIA.D3D.Quad;
using Xunit;
using ZGDKWIN;

namespace Tests.Game
{
    // The campaign through its own routines (PlayCampaignRoutine, HeroEntity, the level scripts, GridMap) in the running game
    [Collection("ZGLOBAL")]
    public class CampaignTests
    {
        static PlayCampaignRoutine Camp(GameRun r) { return r.Game._PlayCampaignRoutine; }
        static HeroEntity Hero(GameRun r) { return r.Game._PlayCampaignRoutine._HERO_PLAYER; }
        static GridBlock Block(GameRun r, int i) { return Camp(r)._GameLevel._GridMap._PathBlockList[i]; }

        // Campaign started and the hero landed (warp-in done) on level n
        static Func<GameRun, bool>[] Start(int level)
        {
            return new Func<GameRun, bool>[] { GameRun.InMenu, GameRun.Tap(Keys.Enter), r =>
            {
                if (r.Game._GameState != GameState.PlayingCampaign || Hero(r)._HeroState != HeroState.IDLE) return false;
                if (r.Game._SelectedGameLevel == level) return true;
                Camp(r).Activation(false, false);
                r.Game._SelectedGameLevel = level;
                Camp(r).Activation(true, false);
                return false;
            } };
        }

        // The hero stands on block i (as if it had hopped there)
        static void Put(GameRun r, int i)
        {
            HeroEntity h = Hero(r);
            h._CurrentBlock = h._TargetBlock = h._LastQueBlock = Block(r, i);
            h._HeroModel.Position(Block(r, i).WorldPosition);
        }

        static Func<GameRun, bool> Idle(int frames)
        {
            int n = 0;
            return r => Hero(r)._HeroState == HeroState.IDLE && ++n >= frames;
        }

        static GameRun Play(params Func<GameRun, bool>[][] parts)
        {
            return GameRun.Play(3000, StepLists.Join(parts));
        }

        [Fact]
        public void GridMap_BlocksHeightsAndLinks()
        {
            string file = Path.Combine(Path.GetTempPath(), "GridTest" + Environment.ProcessId + ".map");
            using (GZipStream gz = new GZipStream(File.Create(file), CompressionMode.Compress))
            {
                byte[] text = Encoding.UTF8.GetBytes("12\r\nXJ\r\n11\r\nY1");
                gz.Write(text, 0, text.Length);
            }
            GridMap map = null;
            GameRun.Play(600, GameRun.InMenu, r => { map = new GridMap(9, 20, 20, false, new Vector2(5, 7), file); map.GenerateMap(S.DM._Device); return true; });
            File.Delete(file);

            Assert.Equal("12XJ11Y1", string.Concat(map._PathBlockList.ConvertAll(b => b.BlockType)));
            GridBlock two = map._PathBlockList[1], x = map._PathBlockList[2], j = map._PathBlockList[3];
            Assert.Equal(new Vector3(25, 40, 87), two.WorldPosition);                   // X = col*20+5, Y = 2*H, Z = |row-4|*20+7
            Assert.Equal(2, two.Height);
            Assert.Equal(new Vector3(5, 10, 67), x.WorldPosition);                       // X: water, half height
            Assert.Equal(0, x.Height);
            Assert.Equal(6, j.Height);
            Assert.Same(x, map._PathBlockList[0].DownPath);                              // water is linked
            Assert.Same(map._PathBlockList[5], two.DownPath);                            // J jumped over
            Assert.Null(map._PathBlockList[4].DownPath);                                 // Y closed
            Assert.False(map._PathBlockList[6].IsOpen);
            Assert.Same(map._PathBlockList[5], map._PathBlockList[4].RightPath);
        }

        // Level 1 starts on block 35: Down is an open path to 39, Left has no block (refused)
        [Theory]
        [InlineData(Keys.Down, 39)]
        [InlineData(Keys.Left, 35)]
        public void Arrow_HopsAlongAnOpenPathOnly(Keys key, int expected)
        {
            int start = -1;
            GameRun run = Play(Start(1), new[] { r => { start = Hero(r)._CurrentBlock.IndexID; return true; }, GameRun.Tap(key), Idle(40) });

            Assert.Equal(35, start);
            Assert.Equal(expected, Hero(run)._CurrentBlock.IndexID);
        }

        // Level 3, region 12: hopping up onto 45 shoots the spears from 42 to 38; once they are gone, 38 is safe
        [Fact]
        public void Level3Spears_GoneAtTheirEnd_NoLongerHit()
        {
            GameRun run = Play(Start(3), new[] { r =>
            {
                Put(r, 45);
                Hero(r)._CurrentDir = 'U';
                Camp(r)._GameLevel._CurrentRegionID = 12;
                Camp(r)._GameLevel.UpdateOnNewBlock(Hero(r));
                return true;
            }, Idle(80), GameRun.Tap(Keys.Up), Idle(20) });

            Assert.Equal(5, Hero(run)._Lives);
            Assert.Equal(38, Hero(run)._CurrentBlock.IndexID);
        }

        // 35 Up 31 Right 30 Up 23 (water): a life lost, back on the start block
        [Fact]
        public void Water_CostsALife_AndRespawnsOnTheStartBlock()
        {
            bool died = false;
            GameRun run = Play(Start(1), new[] { GameRun.Tap(Keys.Up), Idle(2), GameRun.Tap(Keys.Right), Idle(2), GameRun.Tap(Keys.Up),
                r => died |= Hero(r)._HeroState == HeroState.DYING, Idle(2) });

            Assert.True(died);
            Assert.Equal(4, Hero(run)._Lives);
            Assert.Equal(35, Hero(run)._CurrentBlock.IndexID);
        }

        // Level 1: the five froglets open the gate (11-13); the goal (2, up from 7) leads to level 2
        [Fact]
        public void FiveFroglets_OpenTheGate_AndTheGoalLeadsToTheNextLevel()
        {
            bool gateBefore = true, gateAfter = false;
            int collected = 0;
            GameRun run = Play(Start(1), new[] { r =>
            {
                gateBefore = Block(r, 11).IsOpen || Block(r, 12).IsOpen || Block(r, 13).IsOpen;
                foreach (int f in new[] { 20, 16, 41, 45, 50 })
                {
                    Put(r, f);
                    Camp(r)._GameLevel.UpdateOnNewBlock(Hero(r));
                }
                collected = Hero(r)._Collected;
                gateAfter = Block(r, 11).IsOpen && Block(r, 12).IsOpen && Block(r, 13).IsOpen;
                Put(r, 7);
                return true;
            }, GameRun.Tap(Keys.Up), r => r.Game._SelectedGameLevel == 2 && Hero(r)._HeroState == HeroState.IDLE });

            Assert.False(gateBefore);
            Assert.Equal(5, collected);
            Assert.True(gateAfter);
            Assert.IsType<Level2>(Camp(run)._GameLevel);
            Assert.Equal(0, Hero(run)._Collected);
        }

        // Level 3, region 11: hopping onto the switch (326, from 325) opens 445/482/519 and closes 475/512
        [Fact]
        public void Level3Switch_TogglesTheDoors()
        {
            bool[] before = null, after = null;
            int[] doors = { 445, 482, 519, 475, 512 };
            GameRun run = Play(Start(3), new[] { r =>
            {
                before = Array.ConvertAll(doors, d => Block(r, d).IsOpen);
                Put(r, 325);
                Camp(r)._GameLevel._CurrentRegionID = 11;
                return true;
            }, GameRun.Tap(Keys.Left), Idle(2), r => { after = Array.ConvertAll(doors, d => Block(r, d).IsOpen); return true; } });

            Assert.Equal(326, Hero(run)._CurrentBlock.IndexID);
            Assert.Equal(new[] { false, false, false, true, true }, before);
            Assert.Equal(new[] { true, true, true, false, false }, after);
        }

        // Levels 2 and 3: leaving the level destroys its five collect effects with the rest of its quads
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void LeavingALevel_DestroysItsCollectEffects(int level)
        {
            QuadEntity[] fx = new QuadEntity[5];
            Play(Start(level), new Func<GameRun, bool>[] { r =>
            {
                for (int i = 0; i < 5; i++)
                    fx[i] = (QuadEntity)Camp(r)._GameLevel.GetType().GetField("_CollectQuadFx" + (i + 1), BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Camp(r)._GameLevel);
                Camp(r).Activation(false, false);
                return true;
            } });

            Assert.All(fx, q => Assert.True(q.IsDestroyed));
        }

        // The Abort button (790,710, 200x48) answers 2: back to the menu, from where Campaign starts again
        [Fact]
        public void Abort_ReturnsToTheMenu_AndCampaignStartsAgain()
        {
            bool menu = false;
            GameRun run = Play(Start(1), new[] { GameRun.Click(890, 734), r => menu = GameRun.InMenu(r), GameRun.Tap(Keys.Enter),
                r => r.Game._GameState == GameState.PlayingCampaign });

            Assert.True(menu);
            Assert.IsType<Level1>(Camp(run)._GameLevel);
        }

        // Level 1 from 35 (39 below, 46 and 50 further down), keys pressed while hopping: one the same way queues on, another turns at the next block
        [Theory]
        [InlineData(50, Keys.Down, Keys.Down, Keys.Down)]
        [InlineData(35, Keys.Up, Keys.Up, Keys.Down)]
        [InlineData(40, Keys.Down, Keys.Down, Keys.Left)]
        [InlineData(38, Keys.Down, Keys.Down, Keys.Right)]
        public void ArrowsWhileHopping_QueueOnOrTurnAtTheNextBlock(int expected, params Keys[] keys)
        {
            Func<GameRun, bool>[] taps = new Func<GameRun, bool>[keys.Length * 2];
            for (int i = 0; i < keys.Length; i++) { taps[2 * i] = GameRun.Tap(keys[i]); taps[2 * i + 1] = GameRun.Tap(); }
            GameRun run = Play(Start(1), taps, new[] { Idle(40) });

            Assert.Equal(expected, Hero(run)._CurrentBlock.IndexID);
        }
    }

    static class StepLists
    {
        public static Func<GameRun, bool>[] Join(Func<GameRun, bool>[][] parts)
        {
            System.Collections.Generic.List<Func<GameRun, bool>> all = new System.Collections.Generic.List<Func<GameRun, bool>>();
            foreach (Func<GameRun, bool>[] p in parts) all.AddRange(p);
            return all.ToArray();
        }
    }
}
