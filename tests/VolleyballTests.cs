/*
 * Exercises the volleyball match. Court wires a referee, the player, the AI opponent and a tagged
 * ball, with the player on the negative x half facing +x and the opponent kept to x 1 to 9 and z
 * -4 to 4. Land reports the ball entering a new score zone on either side. The tests cover the
 * tutorial, serving by click, scoring and the end of the timed match, who serves after a point,
 * the opponent's return and bounds, and an opponent with no referee.
 */
using UnityEngine;
using Xunit;

public class VolleyballTests : World
{
    private VolleyballManager referee;
    private VolleyballAI opponent;
    private Rigidbody ball;
    private ObjectiveManager objectives;

    // Bob on the negative X half facing the net, the opponent on the positive half.
    private void Court()
    {
        referee = Add<VolleyballManager>("Referee");
        referee.matchDuration = 10f;
        referee.gameUIContainer = new GameObject("VolleyUI");
        referee.scoreText = Text();
        referee.timerText = Text();
        referee.popupText = Text();
        referee.matchBoundaries = new GameObject("Walls");
        referee.tutorialPanel = new GameObject("VolleyTutorial");
        objectives = Objectives();

        ball = Add<Rigidbody>("Ball");
        ball.tag = "Ball";
        ball.gameObject.AddComponent<Collider>();
        ball.transform.position = new Vector3(0f, 3f, 0f);

        PlayerVolleyball player = Add<PlayerVolleyball>("Bob");
        player.transform.position = new Vector3(-5f, 1f, 0f);
        player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        player.ball = ball.transform;
        player.playerHand = new GameObject("Hand").transform;
        player.playerHand.SetParent(player.transform);
        player.playerHand.localPosition = new Vector3(0.4f, 0.5f, 0.5f);

        opponent = Add<VolleyballAI>("Opponent");
        opponent.transform.position = new Vector3(5f, 0f, 0f);
        // With gravity off the opponent keeps y 0, which the bounds test expects.
        opponent.gameObject.AddComponent<Rigidbody>().useGravity = false;
        opponent.ball = ball.transform;
        opponent.net = new GameObject("Net").transform;
        opponent.minX = 1f;
        opponent.maxX = 9f;
        opponent.minZ = -4f;
        opponent.maxZ = 4f;

        referee.aiScript = opponent;
        referee.playerScript = player;
        referee.ball = ball.transform;
        Host.Frame();
    }

    private void Land(bool onPlayerSide)
    {
        // Each call adds a fresh zone; a landing on the opponent's side scores for the player, and
        // one on the player's side scores for the opponent.
        ScoreZone zone = Add<ScoreZone>("Zone");
        zone.isPlayerSideZone = onPlayerSide;
        zone.gameObject.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
    }

    [Fact]
    public void MatchServesScoresAndEndsWithTheResult()
    {
        Court();
        opponent.StartMatch();
        Assert.True(referee.gameUIContainer.activeSelf && referee.matchBoundaries.activeSelf && referee.tutorialPanel.activeSelf);

        // The first click closes the tutorial, as the next test shows, and the second serves
        // toward +x.
        Click();
        Click();
        Assert.False(ball.isKinematic);
        Assert.True(ball.linearVelocity.x > 0f);

        Land(onPlayerSide: false);
        Assert.Equal("1 - 0", referee.scoreText.text);
        Assert.Equal("PLAYER SCORED!", referee.popupText.text);
        Assert.True(referee.popupText.gameObject.activeSelf);

        Click();
        // The full 10 s match runs out with the player ahead 1 - 0, so the player wins, the flag
        // is set, the objective resets and the opponent is switched off.
        Host.Run(10f);
        Assert.Equal("PLAYER WINS!!", referee.scoreText.text);
        Assert.Equal("00:00", referee.timerText.text);
        Assert.True(DialogueManager.GetFlag("VolleyWon"));
        Assert.Equal("- Talk to people", objectives.objectiveText.text);
        Assert.False(opponent.gameObject.activeSelf);

        // Once the match has ended, a landing no longer changes the score.
        Land(onPlayerSide: false);
        Assert.Equal(1, referee.playerScore);
    }

    [Fact]
    public void ClickThatClosesTheTutorialDoesNotServe()
    {
        Court();
        opponent.StartMatch();

        Click();
        Assert.False(referee.tutorialPanel.activeSelf);
        Assert.True(ball.isKinematic);
        Assert.True(referee.isTimerPaused);
    }

    [Fact]
    public void ScorerServesNext()
    {
        Court();
        opponent.StartMatch();
        Click();
        Click();

        Land(onPlayerSide: true);
        Assert.Equal("0 - 1", referee.scoreText.text);
        // The ball is held after the point; 1.6 s later the opponent, who scored, serves toward -x
        // and is recorded as hitter 2.
        Assert.True(ball.isKinematic);

        Host.Run(1.6f);
        Assert.False(ball.isKinematic);
        Assert.True(ball.linearVelocity.x < 0f);
        Assert.Equal(2, referee.lastHitter);
    }

    [Fact]
    public void OpponentReturnsANearBallTowardTheNet()
    {
        Court();
        opponent.isMatchActive = true;
        ball.useGravity = false;
        // The ball floats, with gravity off, half a unit from the opponent; within 0.1 s it is
        // sent back toward -x and upward.
        ball.transform.position = new Vector3(5.5f, 1f, 0f);

        Host.Run(0.1f);
        Assert.True(ball.linearVelocity.x < 0f && ball.linearVelocity.y > 0f);
        Assert.Equal(2, referee.lastHitter);
    }

    [Fact]
    public void WithoutARefereeTheOpponentStillReturnsAndServes()
    {
        // A scene with no referee: none is left and none ever set Instance.
        Court();
        Object.Destroy(referee.gameObject);
        Host.Frame();
        // Instance is cleared by hand after the referee object is gone.
        VolleyballManager.Instance = null;
        opponent.isMatchActive = true;
        ball.useGravity = false;
        ball.transform.position = new Vector3(5.5f, 1f, 0f);

        Host.Run(0.1f);
        Assert.True(ball.linearVelocity.x < 0f);

        opponent.StartMatch();
        Host.Run(1.6f);
        Assert.False(ball.isKinematic);
        Assert.True(ball.linearVelocity.x < 0f);
    }

    [Fact]
    public void OpponentStaysInsideTheCourtBounds()
    {
        Court();
        opponent.isMatchActive = true;
        ball.isKinematic = true;
        // The ball is parked far outside the court; after 3 s of chasing it the opponent stops at
        // the corner (9, 0, 4), held by maxX and maxZ.
        ball.transform.position = new Vector3(20f, 1f, 20f);

        Host.Run(3f);
        Assert.Equal(new Vector3(9f, 0f, 4f), opponent.transform.position);
    }
}
