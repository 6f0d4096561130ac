/*
 * Drive the sun boss fight through its scripts: balloon, volleyball and direct damage, the phase
 * change, defeat with credits and removal, stuns, boss music and its return, the sun's fireball
 * ring and fireball contacts. Arena builds the parts most tests share, contacts are handed in with
 * SendMessage, and time is moved on with Host.Run.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTests : World
{
    private BossController boss;
    private MusicManager music;
    private AudioClip levelMusic;

    /// <summary>
    /// The level clip starts before the battle so that the tests can check that boss music replaces
    /// it and that this same clip comes back; the closing frame runs before any test calls the
    /// boss.
    /// </summary>
    private void Arena()
    {
        music = Add<MusicManager>("Music");
        music.musicSource = music.gameObject.AddComponent<AudioSource>();
        music.bossMusic = new AudioClip();
        levelMusic = new AudioClip();
        music.musicSource.clip = levelMusic;
        music.musicSource.Play();
        Add<BossBattleManager>("BossBattleManager");
        boss = Add<BossController>("Sun");
        boss.gameObject.AddComponent<Collider>();
        boss.healthBarSlider = Add<Slider>("BossHealth");
        boss.creditsPanel = Add<CanvasGroup>("Credits");
        boss.creditsPanel.alpha = 0f;
        boss.creditsPanel.gameObject.SetActive(false);
        Host.Frame();
    }

    /// <summary>
    /// Tagged Player and given a collider so that it can be handed to contact handlers as the other
    /// collider.
    /// </summary>
    private static IceCounter Player()
    {
        IceCounter heat = Add<IceCounter>("Bob");
        heat.tag = "Player";
        heat.gameObject.AddComponent<Collider>();
        heat.temperatureText = Text();
        return heat;
    }

    private static BossFireball Fireball()
    {
        BossFireball fireball = Add<BossFireball>("Fireball");
        fireball.explosionEffect = Host.Prefab("Explosion");
        fireball.explosionEffect.tag = "Effect";
        fireball.SetupFireball(Vector3.forward);
        return fireball;
    }

    /// <summary>
    /// Returns the collider, which is the form a trigger handler receives and a Collision wraps.
    /// </summary>
    private static Collider Balloon() => Add<WaterBalloonProjectile>("Balloon").gameObject.AddComponent<Collider>();

    [Fact]
    public void BossTakesDamageEntersPhaseTwoAndIsDefeated()
    {
        Arena();
        boss.StartBattle();
        boss.ShowHealthBar();
        Assert.True(boss.healthBarSlider.gameObject.activeSelf);
        Assert.Same(music.bossMusic, music.musicSource.clip);

        // One hit comes in as a collision and one as a trigger, so both paths must count; two hits
        // leaving 280 fits a cost of 10 each, as the single hit down to 290 in the stun test also
        // shows.
        boss.gameObject.SendMessage("OnCollisionEnter", new Collision(Balloon()));
        boss.gameObject.SendMessage("OnTriggerEnter", Balloon());
        Assert.Equal(280f, boss.healthBarSlider.value);

        // Another 130 leaves 150, which the test expects to mean Phase2; the next 150 brings
        // health to zero.
        boss.TakeDamage(130f);
        Assert.Equal(BossController.BossState.Phase2, boss.currentState);

        boss.TakeDamage(150f);
        Assert.False(boss.healthBarSlider.gameObject.activeSelf);
        Assert.Same(levelMusic, music.musicSource.clip);
        Assert.Contains("🎉 BOSS DEFEATED!", Host.Log);
        // A hit after defeat must not take health below zero.
        boss.TakeDamage(10f);
        Assert.Equal(0f, boss.currentHealth);

        Host.Run(3.1f);
        Assert.Equal(1f, boss.creditsPanel.alpha);
        Host.Run(1f);
        // Uses == because the destroyed component is still a live reference, and only Object's
        // overloaded operator reports it as null.
        Assert.True(boss == null);
    }

    [Fact]
    public void DamageDuringAStunMovesTheResumePhaseAndTheStunEndsOnTime()
    {
        Arena();
        boss.StartBattle();
        // The 160 damage taken while stunned changes the phase the boss resumes in, and the
        // one-second stun must end between 0.5 s and 1.1 s.
        boss.ApplyStun(1f);
        boss.TakeDamage(160f);

        Host.Run(0.5f);
        Assert.Equal(BossController.BossState.Stunned, boss.currentState);
        Host.Run(0.6f);
        Assert.Equal(BossController.BossState.Phase2, boss.currentState);
    }

    [Fact]
    public void IntroBossCannotBeStunnedAndAStunnedBossDoesNotHeatButTakesBalloons()
    {
        Arena();
        IceCounter bob = Player();
        // The stun is refused while the boss is still in Intro.
        boss.ApplyStun(5f);
        Assert.Equal(BossController.BossState.Intro, boss.currentState);

        boss.gameObject.SendMessage("OnTriggerEnter", bob.GetComponent<Collider>());
        Assert.Equal(15f, bob.temperature);

        boss.StartBattle();
        boss.ApplyStun(5f);
        // Temperature stays at 15: a stunned boss does not heat the player, though a balloon still
        // costs it 10.
        boss.gameObject.SendMessage("OnTriggerEnter", bob.GetComponent<Collider>());
        Assert.Equal(15f, bob.temperature);

        boss.gameObject.SendMessage("OnTriggerEnter", Balloon());
        Assert.Equal(290f, boss.currentHealth);
    }

    [Fact]
    public void BossMusicGivesWayBackToTheMusicBefore()
    {
        Arena();
        music.PlayBossMusic();
        // The second call must not record the boss clip as the one to return to.
        music.PlayBossMusic();
        Assert.Same(music.bossMusic, music.musicSource.clip);

        music.StopBossMusic();
        Assert.Same(levelMusic, music.musicSource.clip);
        Assert.True(music.musicSource.isPlaying);
    }

    [Fact]
    public void SunFiresARingOfFireballsAndWaitsForIdleBeforeTheNextAttack()
    {
        Player();
        SunBossAI sun = Add<SunBossAI>("SunBoss");
        sun.sunAnimator = sun.gameObject.AddComponent<Animator>();
        sun.centerMouthSpawn = new GameObject("Mouth").transform;
        sun.centerMouthSpawn.position = new Vector3(0f, 20f, 50f);
        GameObject fireball = Host.Prefab("Fireball");
        fireball.tag = "Fireball";
        fireball.AddComponent<BossFireball>();
        sun.regularFireballPrefab = fireball;
        // Seeds the random picks so that the first attack, which the test expects to be the ring,
        // is the same on every run.
        Random.InitState(1);
        Host.Frame();

        Host.Run(3.6f);
        Assert.Equal(new[] { "TriggerRing" }, sun.sunAnimator.triggers);
        Assert.Equal(12, GameObject.FindGameObjectsWithTag("Fireball").Length);

        // One trigger at 8.1 s and two at 9.1 s show that the sun waits between attacks.
        Host.Run(4.5f);
        Assert.Single(sun.sunAnimator.triggers);
        Host.Run(1f);
        Assert.Equal(2, sun.sunAnimator.triggers.Count);
    }

    [Fact]
    public void FireballHeatsThePlayerItHits()
    {
        IceCounter bob = Player();
        BossFireball fireball = Fireball();
        Host.Frame();

        fireball.gameObject.SendMessage("OnTriggerEnter", bob.GetComponent<Collider>());
        Host.Frame();
        Assert.Equal(15f, bob.temperature);
        Assert.Equal("15", bob.temperatureText.text);
        Assert.True(fireball == null);
    }

    [Fact]
    public void BalloonStopsAFireballAndBothAreDestroyed()
    {
        BossFireball fireball = Fireball();
        Collider balloon = Balloon();
        Host.Frame();

        fireball.gameObject.SendMessage("OnTriggerEnter", balloon);
        Host.Frame();
        Assert.True(fireball == null && balloon == null);
        // The explosion prefab was tagged Effect, so an Effect object in the scene shows that a
        // copy of it was spawned.
        Assert.NotNull(GameObject.FindGameObjectWithTag("Effect"));
    }

    [Fact]
    public void ThrownVolleyballShrinksAndDamagesTheBoss()
    {
        Arena();
        VolleyballProjectile volleyball = Add<VolleyballProjectile>("Volleyball");
        volleyball.impactEffect = Host.Prefab("Splash");
        volleyball.impactEffect.tag = "Effect";
        Host.Run(0.5f);
        // After half a second the ball should be about half its size.
        Assert.InRange(volleyball.transform.localScale.x, 0.45f, 0.55f);

        volleyball.gameObject.SendMessage("OnCollisionEnter", new Collision(boss.GetComponent<Collider>()));
        Host.Frame();
        Assert.Equal(290f, boss.currentHealth);
        Assert.True(volleyball == null);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Effect"));
    }
}
