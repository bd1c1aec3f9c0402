using Microsoft.Xna.Framework;
using TimeGuy;
using Xunit;

/// <summary>
/// One Game1 for every test (the particle factory keeps the first game it is given), set going
/// with RunOneFrame(); the tests of one class run one after another on one thread.
/// </summary>
public class GameTests
{
    static Game1 game;
    static Vector2 bossAfterFirstFrame;

    public GameTests()
    {
        if (game == null)
        {
            game = new Game1();
            game.RunOneFrame();
            bossAfterFirstFrame = game.Boss.Position;
        }
    }

    [Fact]
    public void StartBuildsTheRoomWithPlayerAndBossAtItsSpawn()
    {
        Assert.NotNull(Game1.Player);
        Assert.NotNull(ParticleFactory.getInstance());
        Assert.True(Game1.Room.IsSolid(new Vector2(0, 700), 10, 10));
        Assert.InRange(Vector2.Distance(bossAfterFirstFrame, new Vector2(300, 300)), 0f, 1f);
        Assert.True(game.Boss.Alive);
    }
}
