using System;
using Xunit;

// The rules the run's jobs rest on, computed by the game's DataManager in a started game: the
// score multiplier's steps and the revive's cost and payment. (How a hit is classed, power-up refresh
// and expiry and the high-score branch are played through in RunTests.)
public class RunRulesTests : GameTest
{
    static dynamic Data(GameSession game)
    {
        return game.Type("InfiniteRunner.Game.DataManager").GetField("instance").GetValue(null);
    }

    [Fact]
    public void MultiplierStartsAtTheBoardsSpeedAndStepsUpEveryFurther1000()
    {
        using (var game = new GameSession(Save))
        {
            dynamic data = Data(game);
            Type board = game.Type("InfiniteRunner.Game.BoardName");
            data.SetBoardMultiplier((dynamic)Enum.Parse(board, "SkullBlack"));
            Assert.Equal(2000, (int)data.StartingDist);
            Assert.Equal(3, (int)data.GetScoreMultiplier());
            data.SetBoardMultiplier((dynamic)Enum.Parse(board, "Heaven"));
            Assert.Equal(1, (int)data.GetScoreMultiplier());

            // Each stretch scores at the multiplier of its time; a step needs more than 1000 since
            // the last one.
            float[] stretches = { 1000f, 1f, 1000f, 0.5f };
            int[] after = { 1, 2, 2, 3 };
            float score = 0f;
            for (int i = 0; i < stretches.Length; i++)
            {
                score += stretches[i] * (int)data.GetScoreMultiplier(true);
                data.AddToScore(stretches[i]);
                data.CheckAndIncrementIngameScoreMultiplier();
                Assert.Equal(after[i], (int)data.GetScoreMultiplier());
            }
            Assert.Equal(score, (float)data.GetScore(), 2);
            Assert.Equal(2001.5f, (float)data.GetDistance(), 2);

            // The x2 power-up doubles what scores; the results show the base multiplier.
            data.SetScoreMultiplierPowerup(2);
            Assert.Equal(6, (int)data.GetScoreMultiplier(true));
            Assert.Equal(3, (int)data.GetScoreMultiplier());
            data.AddToScore(10f);
            Assert.Equal(score + 60f, (float)data.GetScore(), 2);
        }
    }

    [Fact]
    public void ReviveCostDoublesFromTenUpTo100AndTakesTheRunsSkipassesFirst()
    {
        using (var game = new GameSession(Save))
        {
            dynamic data = Data(game);
            int[] costs = { 10, 20, 40, 80, 100, 100, 100, 100 };
            foreach (int cost in costs)
            {
                Assert.Equal(cost, (int)data.GetReviveCost());
                data.Revive(true);
            }

            // The third revive of a run is worth ImNotEvenMad: 25 to the bank (out of a run).
            Assert.Equal(1, game.Pref("Ach_ImNotEvenMad"));
            Assert.Equal(25, game.Pref("SIS_funds_skipass"));

            // A new run: 15 ski passes picked up in it, 30 banked.
            data.ResetValues();
            data.AddToCoins(15, false, true);
            data.AdjustTotalCoins(true, 5, false);
            data.Revive(false);
            Assert.Equal(5, (int)data.GetLevelCoins((dynamic)Enum.Parse(game.Type("InfiniteRunner.Game.Currencies"), "skipass"), false));
            Assert.Equal(30, game.Pref("SIS_funds_skipass"));
            Assert.True((bool)data.CanPurchaseRevive());
            data.Revive(false);
            Assert.Equal(15, game.Pref("SIS_funds_skipass"));
            Assert.False((bool)data.CanPurchaseRevive());
            game.Do("wait 0.5");
            Assert.Matches("\"currencies\": \\[\\s*0,\\s*15,", game.Store);
        }
    }
}
