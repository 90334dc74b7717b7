using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Level play: aim by the planet's turning, launch, fly under gravity, land, finish the level.
public class LevelPlayTests : GameTest
{
    static scAsteroid Planet(string name) { return GameObject.Find(name).GetComponent<scAsteroid>(); }

    // From the start planet up to the plain planet, then on to the level-end planet.
    static void FlyToEndPlanet()
    {
        LandOnThePlainPlanet();
        AimAt(LevelScenes.EndPlanetPos);
        Launch();
        Run("frames 90");
    }

    [Fact]
    public void LaunchLandAndFinishTheTutorialLevel()
    {
        Run("scene LevelTutorialScene", "frames 1");
        Transform camera = Camera.main.transform;
        Assert.True(Vector2.Distance(camera.position, LevelScenes.EndPlanetPos) < 1f, "the camera starts at the end planet");
        Run("frames 59");
        Assert.True(Vector2.Distance(camera.position, LevelScenes.StartPlanetPos) < 0.1f, "the camera has panned to the rocket's planet");
        Assert.Equal("StartPlanet", Rocket.getAttachedAsteroid().name);

        // Holding the finger stops the turning; the release launches with the launch sound.
        Transform start = Planet("StartPlanet").transform;
        Run("touch 540 960", "frames 1");
        float heldAngle = start.eulerAngles.z;
        Run("frames 30");
        Assert.Equal(heldAngle, start.eulerAngles.z);
        Run("release", "frames 1");
        Assert.False(Rocket.getIsAttached());
        Assert.Equal("SFX_ShipLaunch", Rocket.m_audioSource.clip.name);
        Assert.True(Rocket.m_audioSource.isPlaying);
        Vector3 launchDirection = Rocket.transform.up;

        // Near the plain planet the path bends toward it, and the ship lands on its surface facing away.
        for (int i = 0; i < 120 && !Rocket.getIsAttached(); i++) Run("frames 1");
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);
        Assert.True(Vector3.Angle(launchDirection, Rocket.GravityMovement.Direction) > 5f, "the path bent");
        Run("frames 40");
        Vector3 fromCentre = Rocket.transform.position - Planet("Planet").transform.position;
        Assert.Equal(LevelScenes.PlanetRadius, fromCentre.magnitude, 2);
        Assert.True(Vector3.Angle(fromCentre, Rocket.transform.up) < 1f, "the ship faces away from the planet");

        // Landing on the level-end planet completes the level, unlocks the next, zooms and loads it.
        AimAt(LevelScenes.EndPlanetPos);
        Launch();
        Run("frames 90");
        Assert.Equal("EndPlanet", Rocket.getAttachedAsteroid().name);
        scGameData data = scController.GameDataInstance;
        Assert.True(data.GetLevelCompleted("LevelTutorialScene"));
        Assert.True(data.GetLevelUnlocked("LevelBoostTutorialScene"));
        Run("frames 40");
        Assert.True(Camera.main.transform.position.z > -60f, "the camera zooms in");
        Run("frames 40");
        Assert.Equal("LevelBoostTutorialScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Find<scController>().getLevel());
    }

    [Fact]
    public void ThePlanetJustLeftIsIgnoredUntilTheShipIsOutOfItsRange()
    {
        Run("scene LevelTutorialScene", "frames 30");
        scAsteroid start = Planet("StartPlanet");
        Launch();
        float range = Mathf.Max(start.gravityRange, start.getRadius() + 0.3f);
        while (Rocket.getAttachedAsteroid() == start)
        {
            // Still inside its range, and never landed on again though it started on its surface.
            Assert.False(Rocket.getIsAttached());
            Assert.True(Vector3.Distance(Rocket.transform.position, start.transform.position) <= range + 0.2f);
            Run("frames 1");
        }
        Assert.True(Vector3.Distance(Rocket.transform.position, start.transform.position) > range);
    }

    [Fact]
    public void ADeathPlanetIsNeverLandedOn()
    {
        Run("scene LevelDeathScene", "frames 1");
        // Without its crash trigger the ship flies into the death planet: it must not land there.
        scAsteroid death = Planet("DeathPlanet");
        death.GetComponent<SphereCollider>().enabled = false;
        AimAt(LevelScenes.DeathPlanetPos);
        Launch();
        bool passedThrough = false;
        for (int i = 0; i < 120; i++)
        {
            Run("frames 1");
            Assert.NotEqual(death, Rocket.getIsAttached() ? Rocket.getAttachedAsteroid() : null);
            passedThrough |= Vector3.Distance(Rocket.transform.position, death.transform.position) < death.getRadius();
        }
        Assert.True(passedThrough);
    }

    [Fact]
    public void LandingEndsABoostAndPutsTheSpeedBack()
    {
        Run("scene LevelTutorialScene", "frames 30");
        float baseSpeed = Rocket.GravityMovement.speed;
        Launch();
        Rocket.Boost();
        Assert.Equal(baseSpeed * 2, Rocket.GravityMovement.speed);
        Run("frames 60");
        Assert.True(Rocket.getIsAttached());
        Assert.False(Rocket.BoostActive);
        Assert.Equal(baseSpeed, Rocket.GravityMovement.speed);
    }

    [Fact]
    public void NoPlanetPullsTheShipOutsideItsGravityRange()
    {
        // Launched left from the start planet's side: the plain planet (range 6) stays 9 away or more.
        Run("scene LevelTutorialScene", "frames 30");
        AimAt(LevelScenes.StartPlanetPos + new Vector3(-20f, 0f, 0f));
        Launch();
        Vector3 launchDirection = Rocket.GravityMovement.Direction;
        for (int i = 0; i < 60; i++)
        {
            Run("frames 1");
            Assert.True(Vector3.Angle(launchDirection, Rocket.GravityMovement.Direction) < 0.01f, "the path bent");
        }
    }

    [Fact]
    public void TheLastLevelOfAZoneLeadsBackToLevelSelect()
    {
        Run("scene Level1_10Scene");
        FlyToEndPlanet();
        Assert.True(scController.GameDataInstance.GetLevelCompleted("Level1_10Scene"));
        Run("frames 60");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
    }
}
