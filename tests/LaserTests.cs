using UnityEngine;
using Xunit;

// Lasers: the beam measured by a raycast, and the on-off cycle.
public class LaserTests : GameTest
{
    static scLazer Laser(string name) { return GameObject.Find(name).GetComponent<scLazer>(); }

    static float Beam(scLazer laser) { return laser.m_lazerBeam.transform.localScale.y; }

    // A sphere across the always-on laser's beam (it points left from (6, 9) at the planet at (0, 9)).
    static GameObject Blocker(Vector3 position, int layer)
    {
        GameObject go = new GameObject("Blocker");
        go.layer = layer;
        go.transform.position = position;
        go.AddComponent<SphereCollider>().radius = 0.5f;
        return go;
    }

    [Fact]
    public void BeamsEndOnWhatTheyHitAndTheOnOffLaserCycles()
    {
        Run("scene LevelLaserScene", "frames 10");
        scLazer laser = Laser("Laser");
        Assert.Equal(4.5f, Beam(laser), 3);
        Assert.True(laser.m_lazerImplactParticle.activeSelf);
        Assert.Equal(1.5f, laser.m_lazerImplactParticle.transform.position.x, 3);
        Assert.Equal(9f, laser.m_lazerImplactParticle.transform.position.y, 3);

        scLazer onOff = Laser("OnOffLaser");
        Assert.Equal(15f, Beam(onOff), 3);
        Assert.False(onOff.m_lazerImplactParticle.activeSelf);

        // On for its start delay and on time (1 + 3 s), then off for 3 s; a second before it comes
        // on again its glow plays and its rotor spins up.
        Run("frames 228");
        Assert.True(onOff.m_lazerBeam.activeSelf);
        Run("frames 4");
        Assert.False(onOff.m_lazerBeam.activeSelf);
        Run("frames 60");
        Assert.Equal(0f, onOff.m_visualRotate.m_rotationSpeed);
        Run("frames 60");
        Assert.Equal("On", onOff.m_glowAnimator.currentState);
        Assert.True(onOff.m_visualRotate.m_rotationSpeed > 0f);
        Assert.False(onOff.m_lazerBeam.activeSelf);
        Run("frames 62");
        Assert.True(onOff.m_lazerBeam.activeSelf);
        Assert.Equal(360f, onOff.m_visualRotate.m_rotationSpeed);
    }

    [Fact]
    public void ObjectsOnLayer14DoNotStopTheBeam()
    {
        Run("scene LevelLaserScene", "frames 1");
        GameObject blocker = Blocker(new Vector3(4f, 9f, 0f), 14);
        Run("frames 10");
        Assert.Equal(4.5f, Beam(Laser("Laser")), 3);

        blocker.layer = 0;
        Run("frames 10");
        Assert.Equal(1.5f, Beam(Laser("Laser")), 3);
    }

    // A laser without a rotor, which Start allows, switches off and on again with no error.
    [Fact]
    public void ALaserWithoutARotorSwitchesWithNoError()
    {
        Run("scene LevelLaserScene");
        scLazer laser = Laser("Laser");
        laser.m_visualRotate = null;
        var log = new System.IO.StringWriter();
        System.IO.TextWriter error = System.Console.Error;
        System.Console.SetError(log);
        Debug.enabled = true;
        try
        {
            Run("frames 10");
            laser.LazerOn = false;
            Run("frames 10");
            laser.LazerOn = true;
            Run("frames 10");
        }
        finally
        {
            Debug.enabled = false;
            System.Console.SetError(error);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.True(laser.m_lazerBeam.activeSelf);
    }

    [Fact]
    public void AStaticLaserIsMeasuredOnce()
    {
        Run("scene LevelLaserScene");
        Laser("Laser").m_isStatic = true;
        Run("frames 10");
        Blocker(new Vector3(4f, 9f, 0f), 0);
        Run("frames 10");
        Assert.Equal(4.5f, Beam(Laser("Laser")), 3);
    }

    // How many times the beam is measured over 60 frames, with a blocker moving along it every frame.
    static int MeasurementsIn60Frames(int quality)
    {
        scController.GameDataInstance.Quality = quality;
        Run("scene LevelLaserScene", "frames 1");
        scLazer laser = Laser("Laser");
        GameObject blocker = Blocker(new Vector3(4f, 9f, 0f), 0);
        int measurements = 0;
        float last = Beam(laser);
        for (int i = 0; i < 60; i++)
        {
            blocker.transform.position += new Vector3(0.02f, 0f, 0f);
            Run("frames 1");
            if (Beam(laser) != last) measurements++;
            last = Beam(laser);
        }
        return measurements;
    }

    [Fact]
    public void LowQualityRaycastsLessOftenThanHigh()
    {
        Assert.Equal(20, MeasurementsIn60Frames((int)QualityLevels.High));
        Assert.Equal(10, MeasurementsIn60Frames(0));
    }

    [Fact]
    public void TheOnOffCycleCarriesItsOvershootIntoTheNextPhase()
    {
        Run("scene LevelLaserScene");
        scLazer onOff = Laser("OnOffLaser");
        onOff.m_startDelay = 0f;
        onOff.m_onTime = 1.25f;
        onOff.m_offTime = 2.25f;
        float frameStep = Time.frameStep;
        Time.frameStep = 0.5f;
        try
        {
            // On 1.5 s (0.25 over), so off for 2.25 - 0.25 = 2 s, then exactly on time again.
            string states = "";
            for (int i = 0; i < 10; i++)
            {
                Run("frames 1");
                states += onOff.m_lazerBeam.activeSelf ? "1" : "0";
            }
            Assert.Equal("1100001110", states);
        }
        finally
        {
            Time.frameStep = frameStep;
        }
    }
}
