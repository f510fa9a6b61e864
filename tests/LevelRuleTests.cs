/*
 * Each test builds a LevelScene inside a using block, so the objects are removed when the test
 * ends. A test sets the balance values it needs, adds the objects its rule needs, and starts
 * gameplay. It then drives the rule the way the game would and checks the score, the profile or
 * the events that were raised. Event handlers are removed before the asserts, so they do not
 * outlive the test even if an assert fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A level's scoring, end and goals, on the few objects of its scene that each rule needs.
/// </summary>
public class LevelRuleTests
{
    [Fact]
    public void PaidCustomerScoresAndReachesTheStarsOfTheLevelRowForTheDifficulty()
    {
        using (LevelScene level = new LevelScene())
        {
            // A balance of 100 points for each item makes every score below a simple multiple of
            // item counts.
            level.Balance("scorePerItem", 100f);
            level.Add<Item>("coffee");
            // Difficulty 2 selects the star thresholds of 200, 400 and 600.
            M.PP.SetCurrentDifficulty(2);
            level.PlayGameplay();
            List<int> stars = new List<int>();
            Action<int> onStar = stars.Add;
            M.EM.StarReached += onStar;

            // Four coffees at 100 points each give 400, which passes the 200 and 400 thresholds
            // but not 600. Only stars 1 and 2 are reported.
            level.Customer("coffee coffee coffee coffee").Pay();

            M.EM.StarReached -= onStar;
            Assert.Equal(new[] { 200, 400, 600 }, new[] { M.GM.star1Treshold, M.GM.star2Treshold, M.GM.star3Treshold });
            Assert.Equal(400, M.GM.score);
            Assert.Equal(new[] { 1, 2 }, stars);
        }
    }

    [Fact]
    public void EachOrderOfACustomerScoresItsOwnSize()
    {
        using (LevelScene level = new LevelScene())
        {
            level.Balance("scorePerItem", 100f);
            level.Add<Item>("coffee");
            level.Add<Item>("cake");
            level.PlayGameplay();

            // The first order has two items and scores 200; the second has one and scores 100, for
            // a total of 300.
            level.Customer("coffee cake", "coffee").Pay();

            Assert.Equal(300, M.GM.score);
        }
    }

    [Fact]
    public void RenewedOrderServedWholeEarnsTheFullOrderBonus()
    {
        using (LevelScene level = new LevelScene())
        {
            Item coffee = level.Add<Item>("coffee");
            Item cake = level.Add<Item>("cake");
            Operative chef = level.PlayGameplay();
            // A coffee, then (the ORDER row's next order) a coffee and a cake.
            Customer customer = level.Customer("coffee");
            customer.orderTarget = level.Add<OrderTarget>("Table1");
            customer.orderEvent = level.Add<TimelineEventORDER>("order");
            // The split gives four tokens, "coffee", "&", "coffee" and "cake", which are queued in
            // that order.
            BootedGame.SetField(customer.orderEvent, "_order", new Queue<string>("coffee & coffee cake".Split(' ')));
            chef.AddInventoryItem(coffee);
            // The first order, a single coffee, is served and then renewed to the next order in
            // the queue.
            customer.order.Serve(chef);
            customer.order.Renew();
            List<GameplayManager.BonusType> bonuses = new List<GameplayManager.BonusType>();
            Action<GameplayManager.BonusType, int> onBonus = (bonus, size) => bonuses.Add(bonus);
            // The handler is subscribed after the renewal, so only bonuses from serving the second
            // order are recorded.
            M.EM.BonusEarned += onBonus;

            chef.AddInventoryItem(coffee);
            chef.AddInventoryItem(cake);
            customer.order.Serve(chef);

            M.EM.BonusEarned -= onBonus;
            Assert.Contains(GameplayManager.BonusType.FullOrder, bonuses);
        }
    }

    [Fact]
    public void LevelEndSavesTheBestScoreStarsAndCoinsAndUnlocksTheNextLevel()
    {
        using (LevelScene level = new LevelScene())
        {
            int coins = M.PP.GetCoins();
            level.PlayGameplay();
            M.GM.AddScore(320);

            // What the gameplay timeline does when its events are done.
            M.LM.StartNextTimeline();

            PlayerProfile.LevelData data = M.PP.GetLevelData("1_1");
            Assert.Equal(320, data.bestScore);
            // A score of 320 earns the first two stars; the third is recorded as -1, and the level
            // end adds two coins.
            Assert.Equal(new[] { 1, 1, -1 }, data.stars);
            Assert.Equal(coins + 2, M.PP.GetCoins());
            // The next level becomes current and is unlocked.
            Assert.Equal("1_2", M.PP.GetCurrentLevel());
            Assert.True(M.PP.IsLevelUnlocked("1_2"));
        }
    }

    [Fact]
    public void SummaryOfALevelWithoutSideObjectiveShowsItsScoreAndThresholds()
    {
        using (LevelScene level = new LevelScene())
        {
            level.PlayGameplay();
            M.GM.AddScore(320);

            // What a completed level's end does.
            M.UI.summaryPopup.Open("1", "1");

            Assert.Equal("320", M.UI.summaryPopup.scoreCount.text);
            // The summary shows the third star's threshold of 450 alongside the score.
            Assert.Equal("450", M.UI.summaryPopup.star3ThresholdText.text);
        }
    }

    [Fact]
    public void CritterClickedOnceShownIsFoundScoredAndReported()
    {
        using (LevelScene level = new LevelScene())
        {
            List<string> found = new List<string>();
            Action<string> onFound = found.Add;
            M.EM.CritterFound += onFound;
            level.Balance("critterBonus", 50f);
            // The critter object needs an Animator and a 2D collider; the collider is what makes
            // it clickable.
            Critter cat = level.Add(null, "cat", typeof(Animator), typeof(BoxCollider2D), typeof(Critter)).GetComponent<Critter>();
            cat.critter = level.Add(cat.gameObject, "critter");
            cat.hole = level.Add(cat.gameObject, "hole");
            level.PlayGameplay();

            // The critter shows at some point during gameplay; the test waits up to 900 frames for
            // that.
            Assert.True(BootedGame.RunUntil(() => cat.visible, 900));
            // A button-up mouse event on the critter is a click.
            M.IN.CallMouseEvent(cat.gameObject, InputManager.ActionButtonEventType.ButtonUp);
            // The test waits up to 60 frames for the report; the asserts that follow fail if it
            // never comes.
            BootedGame.RunUntil(() => found.Count > 0, 60);

            M.EM.CritterFound -= onFound;
            Assert.True(M.GM.CritterFound);
            Assert.Equal(50, M.GM.score);
            // The found critter is reported with the level's ID.
            Assert.Equal(new[] { "1_1" }, found);
        }
    }

    [Fact]
    public void TimeoutSideObjectiveFailsWhenItsTimeRunsOut()
    {
        using (LevelScene level = new LevelScene())
        {
            TimeoutSideObjective objective = level.Add<TimeoutSideObjective>("fastService");
            // A 1-second timeout is expected to still be running after 25 frames and to be over
            // after 35.
            objective.timeout = 1f;
            objective.showProgressBar = false;
            level.ObjectiveIcons();
            level.PlayGameplay();
            // The objective added to the scene becomes the current side objective once gameplay
            // starts.
            Assert.Same(objective, M.GM.currentSideObjective);

            // What a subclass does when its task shows.
            objective.StartTimer();
            Host.Frames(25);
            Assert.False(objective.IsComplete);
            Host.Frames(10);

            Assert.True(objective.IsComplete);
            Assert.False(objective.Success);
        }
    }

    [Fact]
    public void SimpleServiceCustomersThinkForTheBalanceSheetsTime()
    {
        BootedGame.ToMainMenu();
        // What MainManager does at start, at the profile's difficulty (medium).
        M.BM.Init();

        // The thinking time that a SIMPLE_SERVICE event gives its customer at a table.
        Assert.Equal(1.5f, M.BM.GetValue("simpleServiceThinkTime", "Table1"));
    }
}
