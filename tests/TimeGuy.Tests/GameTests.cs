/*
 * Exercises the game through one shared Game1. The tests cover the boss's movement, charging,
 * sword throwing, damage and reset, and the particle pool's effects, reuse, motion, fading and
 * drawing. They also cover the audio engine's cue counting and a sword's flight through full
 * frames. Most tests call an entity's customUpdate directly with a fixed 20 ms step, read private
 * fields by reflection, or render a particle into a small target and inspect its pixels. Particle
 * counts are checked after clearing the pool or against a count taken just before.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TimeGuy;
using Xunit;

/// <summary>
/// One Game1 for every test (the particle factory keeps the first game it is given), set going
/// with RunOneFrame(); the tests of one class run one after another on one thread.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Elapsed milliseconds passed on every update. Per-frame motion ignores this value, while
    /// time-based animation advances 20 ms per call.
    /// </summary>
    const float FRAME = 20f;

    /// <summary>
    /// Static so the game survives across test instances, since xUnit builds a new GameTests for
    /// each test.
    /// </summary>
    static Game1 game;
    static Vector2 bossAfterFirstFrame;

    ParticleFactory factory;
    /// <summary>
    /// Centre of the 1280x720 view, so particles made here count as in view.
    /// </summary>
    Vector2 at = new Vector2(640, 360);

    public GameTests()
    {
        // RunOneFrame initialises the game, so LoadContent builds the room, player and boss, and
        // then one update and one draw run.
        if (game == null)
        {
            game = new Game1();
            game.RunOneFrame();
            bossAfterFirstFrame = game.Boss.Position;
        }
        // No game argument is passed here, because the factory was given the game during
        // LoadContent.
        factory = ParticleFactory.getInstance();
    }

    /// <summary>
    /// Calls customUpdate directly, so only this entity moves. Game1.Update's removal of dead
    /// entities and its updates of other entities do not happen.
    /// </summary>
    static void Run(Entity entity, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            entity.customUpdate(FRAME);
        }
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>Resets the boss and stands it on the floor (top at 656, boss 84 high), the player out of its sight.</summary>
    static Enemy_Boss BossOnFloorAt(float x)
    {
        Game1.Player.Teleport(new Vector2(640, -2000));
        game.Boss.Reset();
        // The strict overlap test in Room.IsSolid lets the bottom edge rest exactly on the floor's
        // top, so the first downward step is blocked at once.
        game.Boss.Teleport(new Vector2(x, 572));
        return game.Boss;
    }

    static void PlacePlayer(Vector2 center)
    {
        // Half of the player's 32x64 size, so the player's centre lands on the given point.
        Game1.Player.Teleport(center - new Vector2(16, 32));
    }

    static int ActiveParticles()
    {
        return ParticleFactory.GetActiveParticles().Count;
    }

    /// <summary>Draws the particle at the middle of a clear 64x64 target and reads it back.</summary>
    static Color[] DrawAtMiddle(Particle particle)
    {
        particle.Teleport(new Vector2(32, 32));
        GraphicsDevice device = game.GraphicsDevice;
        Color[] pixels = new Color[64 * 64];
        using (RenderTarget2D target = new RenderTarget2D(device, 64, 64))
        using (SpriteBatch batch = new SpriteBatch(device))
        {
            // Draws off screen into a 64x64 target. The back buffer is bound again before GetData,
            // so the target can be read and the game draws normally afterwards.
            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);
            batch.Begin();
            particle.customDraw(batch);
            batch.End();
            device.SetRenderTarget(null);
            target.GetData(pixels);
        }
        return pixels;
    }

    static MIRIZOAudioEngine SilentAudio(string cue)
    {
        MIRIZOAudioEngine audio = MIRIZOAudioEngine.GetInstance();
        // Waits up to 100 x 20 ms, about two seconds, for earlier copies of the cue to stop, so
        // each check starts from zero playing. HowManyActive also disposes the stopped copies.
        for (int i = 0; i < 100 && audio.HowManyActive(cue) > 0; i++)
        {
            Thread.Sleep(20);
        }
        return audio;
    }

    [Fact]
    public void StartBuildsTheRoomWithPlayerAndBossAtItsSpawn()
    {
        Assert.NotNull(Game1.Player);
        Assert.NotNull(ParticleFactory.ParticleTexture);
        // (0, 700) lies inside the floor row, which spans y 656 to 720.
        Assert.True(Game1.Room.IsSolid(new Vector2(0, 700), 10, 10));
        Assert.InRange(Vector2.Distance(bossAfterFirstFrame, new Vector2(300, 300)), 0f, 1f);
        Assert.True(game.Boss.Alive);
    }

    [Fact]
    public void BossLungesAfterStandingAndTurnsAfterAPauseAtAWall()
    {
        Enemy_Boss boss = BossOnFloorAt(400);
        // The boss stands still for 24 updates and lunges on the 25th. Its horizontal speed then
        // shrinks by a factor of 0.8 on each update.
        Run(boss, 24);
        Assert.Equal(0f, boss.Velocity.X);
        Run(boss, 1);
        Assert.Equal(18f * 0.8f, boss.Velocity.X);
        Run(boss, 1);
        Assert.Equal(18f * 0.8f * 0.8f, boss.Velocity.X);

        boss = BossOnFloorAt(1164);     // 4 px short of the right wall at 1216
        // Here the wall blocks the lunge, so the speed stays 0 and the boss ends more than 10 px
        // left of where it started. On the 80th update it sets off to the left.
        Run(boss, 25);
        Assert.Equal(0f, boss.Velocity.X);
        Assert.True(boss.Position.X < 1154);
        Run(boss, 54);
        Assert.Equal(0f, boss.Velocity.X);
        Run(boss, 1);
        Assert.True(boss.Velocity.X < 0);
    }

    [Fact]
    public void BossChargesAtThePlayerAheadThenThrowsASword()
    {
        Enemy_Boss boss = BossOnFloorAt(400);
        PlacePlayer(boss.Center + new Vector2(200, 0));
        int particles = ActiveParticles();
        Vector2 center = boss.Center;
        // The first update with the player 200 px ahead starts the charge: one particle appears at
        // the boss's centre and the ready cue plays.
        Run(boss, 1);
        Assert.Equal(particles + 1, ActiveParticles());
        Assert.Contains(ParticleFactory.GetActiveParticles(), p => p.Position == center);
        Assert.True(MIRIZOAudioEngine.GetInstance().HowManyActive("ready") >= 1);

        List<Entity> swords = EntityFactory.getInstance().Entities;
        int count = swords.Count;
        Run(boss, 23);
        Assert.Equal(count, swords.Count);
        center = boss.Center;
        // The sword appears on the 25th update, centred 100 px ahead of the boss's centre and
        // flying at 5 px per frame.
        Run(boss, 1);
        Assert.Equal(count + 1, swords.Count);
        Assert.Equal(center + new Vector2(100, 0), swords[count].Center);
        Assert.Equal(new Vector2(5, 0), swords[count].Velocity);
        Assert.True(MIRIZOAudioEngine.GetInstance().HowManyActive("sfxKatana") >= 1);
    }

    [Fact]
    public void BossShowsStandingMovingAndAttackFrames()
    {
        Enemy_Boss boss = BossOnFloorAt(400);
        Run(boss, 1);
        // frameX reads 0 while the boss stands and 1 after its lunge. With the player ahead it
        // still reads 2 after 25 and then 49 updates, and it changes on the 50th.
        Assert.Equal(0, Field<int>(boss, "frameX"));
        Run(boss, 24);
        Assert.Equal(1, Field<int>(boss, "frameX"));

        PlacePlayer(boss.Center + new Vector2(200, 0));
        Run(boss, 25);
        Assert.Equal(2, Field<int>(boss, "frameX"));
        Run(boss, 24);
        Assert.Equal(2, Field<int>(boss, "frameX"));
        Run(boss, 1);
        Assert.NotEqual(2, Field<int>(boss, "frameX"));
    }

    [Fact]
    public void BossBleedsWhenHurtAndFallsApartWhenKilled()
    {
        Enemy_Boss boss = BossOnFloorAt(400);
        int particles = ActiveParticles();
        // From 40 health, 10 damage leaves 30, spawns seven particles and plays two cues.
        boss.TakeDamage(10, true);
        Assert.Equal(30, boss.Health);
        Assert.Equal(particles + 7, ActiveParticles());
        Assert.True(MIRIZOAudioEngine.GetInstance().HowManyActive("bloodSplat") >= 1);
        Assert.True(MIRIZOAudioEngine.GetInstance().HowManyActive("die_med") >= 1);
        Assert.NotEqual(0f, boss.damageOffset);
        // The flinch shake starts at 8 and is scaled by -0.8 on each update. After 12 updates its
        // size is 8 x 0.8^12, about 0.55, so it still shows; the 13th update gives about 0.44,
        // under 0.5, so the shake is set to 0.
        Run(boss, 13);
        Assert.Equal(0f, boss.damageOffset);
        Assert.True(boss.Alive);

        particles = ActiveParticles();
        boss.TakeDamage(30, false);
        Assert.False(boss.Alive);
        // The killing blow adds 27 particles in all, against seven for the earlier hit.
        Assert.Equal(particles + 7 + 1 + 15 + 1 + 2 + 1, ActiveParticles());
        Assert.True(MIRIZOAudioEngine.GetInstance().HowManyActive("die_low") >= 1);
    }

    [Fact]
    public void BossResetRestoresSpawnFacingTimersAndHealth()
    {
        Enemy_Boss boss = BossOnFloorAt(1164);
        // Puts the boss into a changed state: 55 updates at the wall, one update with the player
        // 200 px to its left, then fatal damage.
        Run(boss, 55);
        PlacePlayer(boss.Center - new Vector2(200, 0));
        Run(boss, 1);
        boss.TakeDamage(40, false);

        Game1.Player.Teleport(new Vector2(640, -2000));
        int swords = EntityFactory.getInstance().Entities.Count;
        boss.Reset();
        // Reset brings back the spawn point, full health and life.
        Assert.Equal(new Vector2(300, 300), boss.Position);
        Assert.Equal(40, boss.Health);
        Assert.True(boss.Alive);
        Run(boss, 24);
        Assert.Equal(0f, boss.Velocity.X);
        // The boss lunges right again, so its facing from construction is restored, and it throws
        // no sword in these 25 updates.
        Run(boss, 1);
        Assert.True(boss.Velocity.X > 0);
        Assert.Equal(swords, EntityFactory.getInstance().Entities.Count);
    }

    [Fact]
    public void BossChargesOnlyAtAPlayerAheadWithinReach()
    {
        foreach (bool right in new[] { true, false })
        {
            Enemy_Boss boss = new Enemy_Boss(new Vector2(600, 572), right);
            float ahead = right ? 1f : -1f;
            (Vector2 offset, bool charges)[] cases =
            {
                (new Vector2(150 * ahead, 0), true),
                (new Vector2(-150 * ahead, 0), false),
                (new Vector2(400 * ahead, 0), false),
                (new Vector2(150 * ahead, 256), false),
                (new Vector2(150 * ahead, -256), false),
            };
            foreach ((Vector2 offset, bool charges) in cases)
            {
                boss.Reset();
                PlacePlayer(boss.Center + offset);
                int particles = ActiveParticles();
                Run(boss, 1);
                Assert.Equal(particles + (charges ? 1 : 0), ActiveParticles());
            }
        }
    }

    [Fact]
    public void CueAlreadyPlayingPastItsLimitIsNotPlayedAgain()
    {
        // Two copies are already sounding, so the boss's charge must leave the count at two rather
        // than play a third.
        MIRIZOAudioEngine audio = SilentAudio("ready");
        audio.PlaySound("ready");
        audio.PlaySound("ready");
        Enemy_Boss boss = BossOnFloorAt(400);
        PlacePlayer(boss.Center + new Vector2(200, 0));
        Run(boss, 1);
        Assert.Equal(2, audio.HowManyActive("ready"));
    }

    [Fact]
    public void EachEffectMakesItsParticles()
    {
        Vector2 v = new Vector2(3, -4);
        (Action make, int count)[] effects =
        {
            (() => factory.MakeP_Explosion(at), 6),
            (() => factory.MakeP_BasicExplosion(at), 1),
            (() => factory.MakeP_RocketTrail(at, v), 2),
            (() => factory.MakeP_LaserImpact(at), 3),
            (() => factory.MakeP_LaserBeginning(at, 1f), 1),
            (() => factory.MakeP_MinigunHit(at), 2),
            (() => factory.MakeP_MinigunFlare(at, v), 1),
            (() => factory.MakeP_MinigunStreak(at, v, 500f), 1),
            (() => factory.MakeP_RevolverBounce(at, v, 1), 1),
            (() => factory.MakeP_RevolverFlare(at, v), 3),
            (() => factory.MakeP_RevolverTrail(at, v), 1),
            (() => factory.MakeP_ChainsawSmoke(at), 1),
            (() => factory.MakeP_ShotgunFlare(at, v), 4),
            (() => factory.MakeP_ShotgunHit(at), 1),
            (() => factory.MakeP_FlameSmoke(at, v), 1),
            (() => factory.MakeP_FlameImpact(at, v), 2),
            (() => factory.MakeP_FlameImpact(at, null), 1),
            (() => factory.MakeP_GrappleImpact(at, v), 1),
            (() => factory.MakeP_PlayerTrail(at, v), 1),
            (() => factory.makeP_BloodGib(at), 1),
            (() => factory.makeP_BloodSplat(at), 1),
            (() => factory.makeP_EnemyHead(at, 1, 1), 1),
            (() => factory.makeP_PlayerHead(at), 1),
            (() => factory.makeP_EnemyBody(at, 1), 1),
            (() => factory.makeP_EnemyWing(at), 1),
            (() => factory.makeP_EnemyFoot(at), 1),
            (() => factory.makeP_Shuriken(at, v), 1),
        };
        foreach ((Action make, int count) in effects)
        {
            // Clearing before each effect makes the live count equal to that effect's own
            // particles.
            ParticleFactory.ClearParticles();
            make();
            Assert.Equal(count, ActiveParticles());
        }
    }

    [Fact]
    public void DeadParticleIsReusedBeforeThePoolGrows()
    {
        ParticleFactory.ClearParticles();
        factory.MakeP_LaserImpact(at);
        // LaserImpact makes three particles. The middle one is marked dead, so the next effect
        // reuses it instead of growing the pool.
        Particle dead = ParticleFactory.Particles[1];
        dead.Alive = false;
        factory.MakeP_BasicExplosion(at);
        Assert.Equal(3, ParticleFactory.Particles.Count);
        Assert.True(dead.Alive);
        factory.MakeP_BasicExplosion(at);
        // No dead particle is left, so this effect grows the pool to four.
        Assert.Equal(4, ParticleFactory.Particles.Count);
    }

    [Fact]
    public void ParticleMovesGrowsAndDrawsFadedAroundItsCentre()
    {
        ParticleFactory.ClearParticles();
        factory.MakeGenericParticle(new Vector2(32, 32), new Vector2(2, -3), ParticleFactory.EnemyTexture,
            new Rectangle(0, 0, 8, 8), 2f, 1.5f, 255, 127, 0f, 0f, new Vector2(4, 4), 0, 0, false, 2f, Color.White);
        Particle p = ParticleFactory.Particles[0];
        // Velocity (2, -3) gains 2 x 0.25 of gravity and is then added to (32, 32). The scale
        // becomes 2 x 1.5 = 3, so the 8 px source is 24 px wide.
        Run(p, 1);
        Assert.Equal(new Vector2(2, -2.5f), p.Velocity);
        Assert.Equal(new Vector2(34, 29.5f), p.Position);
        Assert.Equal(24, p.Width);

        // Alpha 255 - 127 = 128 draws at about half opacity. Centred at 32 with origin (4, 4)
        // scaled by 3, the square spans x 20 to 43, so columns 21 and 42 are covered and columns
        // 18 and 46 are not.
        Color[] pixels = DrawAtMiddle(p);
        Assert.InRange(pixels[32 * 64 + 21].A, 127, 129);
        Assert.InRange(pixels[32 * 64 + 42].A, 127, 129);
        Assert.Equal(0, pixels[32 * 64 + 46].A);
        Assert.Equal(0, pixels[32 * 64 + 18].A);
    }

    [Fact]
    public void OneShotDiesAfterItsLastFrameAndFadingOneWhenItsAlphaRunsOut()
    {
        ParticleFactory.ClearParticles();
        factory.MakeP_BasicExplosion(at);
        Particle explosion = ParticleFactory.Particles[0];
        // At 20 ms per update the explosion still shows after the 12th update and dies on the
        // 13th.
        Run(explosion, 12);
        Assert.True(explosion.Alive);
        Run(explosion, 1);
        Assert.False(explosion.Alive);

        factory.MakeGenericParticle(at, Vector2.Zero, ParticleFactory.EnemyTexture, new Rectangle(0, 0, 8, 8),
            1f, 1f, 255, 5, 0f, 0f, Vector2.Zero, 0, 0, false, 0f, Color.White);
        Particle fading = ParticleFactory.Particles[0];
        // Alpha falls from 255 by 5 per update and reaches 0 on the 51st.
        Run(fading, 50);
        Assert.True(fading.Alive);
        Run(fading, 1);
        Assert.False(fading.Alive);
    }

    [Fact]
    public void MinigunStreakNeedsADirectionLiesAlongItAndLivesTenToAHundredMs()
    {
        ParticleFactory.ClearParticles();
        // A zero direction or a zero lifetime makes no particle.
        factory.MakeP_MinigunStreak(at, Vector2.Zero, 100f);
        factory.MakeP_MinigunStreak(at, new Vector2(1, 0), 0f);
        Assert.Empty(ParticleFactory.Particles);

        // Lifetimes are clamped, so 1e6 ms lives 100 ms and 0.001 ms lives 10 ms, as the timed
        // updates below show.
        factory.MakeP_MinigunStreak(at, new Vector2(1, 0), 1e6f);
        factory.MakeP_MinigunStreak(at, new Vector2(1, 0), 0.001f);
        Particle longest = ParticleFactory.Particles[0];
        Particle shortest = ParticleFactory.Particles[1];
        // The target is lit at (60, 32) but not at (32, 60), so the streak lies along its
        // direction, here the x axis.
        Color[] pixels = DrawAtMiddle(longest);
        Assert.NotEqual(0, pixels[32 * 64 + 60].A);
        Assert.Equal(0, pixels[60 * 64 + 32].A);
        shortest.customUpdate(5f);
        Assert.True(shortest.Alive);
        shortest.customUpdate(5f);
        Assert.False(shortest.Alive);
        longest.customUpdate(95f);
        Assert.True(longest.Alive);
        longest.customUpdate(10f);
        Assert.False(longest.Alive);
    }

    [Fact]
    public void HeadAndBodyFramesAreClamped()
    {
        ParticleFactory.ClearParticles();
        // Out-of-range frame arguments are clamped and give the source rectangles asserted below.
        factory.makeP_EnemyHead(at, 5, -1);
        factory.makeP_EnemyHead(at, -3, 7);
        factory.makeP_EnemyBody(at, 9);
        factory.makeP_EnemyBody(at, -2);
        Assert.Equal(new Rectangle(110, 46, 19, 19), Field<Rectangle>(ParticleFactory.Particles[0], "sourceRectangle"));
        Assert.Equal(new Rectangle(72, 65, 19, 19), Field<Rectangle>(ParticleFactory.Particles[1], "sourceRectangle"));
        Assert.Equal(new Rectangle(130, 56, 14, 14), Field<Rectangle>(ParticleFactory.Particles[2], "sourceRectangle"));
        Assert.Equal(new Rectangle(130, 28, 14, 14), Field<Rectangle>(ParticleFactory.Particles[3], "sourceRectangle"));
    }

    [Fact]
    public void PoolQueriesSeeAliveAndInViewParticles()
    {
        ParticleFactory.ClearParticles();
        factory.MakeP_BasicExplosion(at);
        // Far outside the view: the particle is alive and so counts as active, but it is not in
        // view.
        factory.MakeP_BasicExplosion(new Vector2(5000, 5000));
        factory.MakeP_BasicExplosion(at);
        ParticleFactory.Particles[2].Alive = false;
        Assert.Equal(3, ParticleFactory.Particles.Count);
        Assert.Equal(2, ParticleFactory.GetActiveParticles().Count);
        Assert.Same(ParticleFactory.Particles[0], Assert.Single(ParticleFactory.GetActiveParticlesInView()));
        // ClearParticles empties the pool rather than only killing its members.
        ParticleFactory.ClearParticles();
        Assert.Empty(ParticleFactory.Particles);
    }

    [Fact]
    public void PlayedCueIsActiveUntilItEnds()
    {
        MIRIZOAudioEngine audio = SilentAudio("die_med");
        audio.PlaySound("die_med");
        Assert.Equal(1, audio.HowManyActive("die_med"));
        // A second is taken as long enough for the cue to finish, after which the stopped copy is
        // pruned and the count is 0.
        Thread.Sleep(1000);
        Assert.Equal(0, audio.HowManyActive("die_med"));
    }

    [Fact]
    public void SwordFliesStraightUntilItHitsAWall()
    {
        List<Entity> entities = EntityFactory.getInstance().Entities;
        EntityFactory.getInstance().makeEnemyBullet_Sword(new Vector2(1100, 300), new Vector2(5, 0));
        Entity sword = entities[entities.Count - 1];
        // A full frame runs Game1.Update, which moves the sword and removes it from the list once
        // it has died.
        game.RunOneFrame();
        Assert.Equal(300f, sword.Center.Y);
        Assert.True(sword.Center.X > 1100);
        // Allows up to 100 frames. At 5 px per frame from x 1068, the sword reaches the wall in
        // about 17.
        for (int i = 0; i < 100 && entities.Contains(sword); i++)
        {
            game.RunOneFrame();
        }
        Assert.DoesNotContain(sword, entities);
        // Movement takes back the blocked one-pixel step, so the 64-wide sword stops with its
        // right edge on the wall at 1216.
        Assert.Equal(1216f - 64, sword.Position.X);
    }
}
