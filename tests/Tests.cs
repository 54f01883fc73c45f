/*
 * Builds small scenes on the stub engine and checks the muffling filter's cutoff as a listener
 * moves around one box wall, along with the viewer's text, the gizmo output and the movement
 * script. The engine, Input and Application keep static state, so each test clears Engine.Objects
 * before it builds anything. Each walk call runs one one-second frame, which is one Update of the
 * filter, and returns the cutoff that frame leaves.
 */
using System;
using System.IO;
using EasyMuffledSound;
using EasyMuffledSound.Samples;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Tests
{
    // Source with the filter at the origin, a wall from x 1 to 3 and z 4 to 6, and a listener that walk(x, z) moves before one frame.
    static (MuffledSoundFilter, Func<float, float, float>) Scene()
    {
        // Engine.Frame sets isPlaying to true and never sets it back, so it is reset here before
        // each scene.
        Engine.Objects.Clear();
        Application.isPlaying = false;
        var filter = new GameObject().AddComponent<MuffledSoundFilter>();
        var wall = new GameObject();
        wall.AddComponent<BoxCollider>();
        wall.transform.position = new(2, 0, 5);
        wall.transform.localScale = new(2, 2, 2);
        var listener = new GameObject().AddComponent<AudioListener>();
        return (filter, (x, z) =>
        {
            listener.transform.position = new(x, 0, z);
            Engine.Frame(1);
            return filter.LowPassFilter.cutoffFrequency;
        });
    }

    [Fact]
    public void WallMufflesUntilListenerStepsIntoSight()
    {
        var (filter, walk) = Scene();
        // The straight line to (3,0,9) crosses z 4 at x ≈ 1.33, inside the wall, and with no
        // earlier position to go around it gives the fallback; the line to (0,0,5) stays at x 0
        // and is clear.
        Assert.Equal(filter.FallbackCutoffFrequency, walk(3, 9));
        Assert.Equal(filter.DefaultCutoffFrequency, walk(0, 5));
    }

    [Fact]
    public void CornerBendsTheCutoff()
    {
        var (filter, walk) = Scene();
        walk(0, 5);
        // From the earlier spot (0,0,5), the line to (3,0,9) stays below x 1 while z is under 6,
        // so it is clear even though the direct line from the source is blocked.
        Assert.Equal(6104, walk(3, 9), 0);
        Assert.Equal(filter.DefaultCutoffFrequency, walk(0, 5));
        walk(0, 10);
        // Behind the corner (0,0,10) against the incoming direction: the whole 5 of (4,0,-3) counts.
        Assert.Equal(4840, walk(4, 7), 0);
        filter.MaxDiffractionDistance = 4;
        Assert.Equal(filter.MinCutoffFrequency, walk(4, 7));
    }

    [Fact]
    public void SleepKeepsTheCutoffAndClearsTheTrail()
    {
        var (filter, walk) = Scene();
        walk(0, 5);
        var cornerCutoff = walk(3, 9);
        // At (30,0,90) the cutoff stays at the corner value, and the next blocked walk gives the
        // fallback, so the remembered corner has been dropped.
        Assert.Equal(cornerCutoff, walk(30, 90));
        Assert.Equal(filter.FallbackCutoffFrequency, walk(3, 9));
        filter.SleepDistance = 0;
        Assert.Equal(filter.DefaultCutoffFrequency, walk(0, 100));
    }

    [Fact]
    public void WallOutsideTheLayerMaskDoesNotMuffle()
    {
        var (filter, walk) = Scene();
        filter.ObstacleLayerMask = 1 << 8;
        // The wall is on layer 0, and 1 << 0 & 1 << 8 is 0, so Raycast skips it and the blocked
        // spot counts as clear.
        Assert.Equal(filter.DefaultCutoffFrequency, walk(3, 9));
    }

    [Fact]
    public void SetUpFindsListenerAndFilter()
    {
        var (filter, walk) = Scene();
        walk(0, 5);
        var listener = UnityEngine.Object.FindObjectOfType<AudioListener>();
        Assert.Same(listener, filter.AudioListener);
        var added = new GameObject().AddComponent<MuffledSoundFilter>();
        // No frame runs between AddComponent and these checks, so the stub's Reset call is what
        // fills in the listener and the filter.
        Assert.Same(listener, added.AudioListener);
        Assert.NotNull(added.LowPassFilter);
        Assert.Same(added.GetComponent<AudioLowPassFilter>(), added.LowPassFilter);

        Engine.Objects.Clear();
        var alone = new GameObject().AddComponent<MuffledSoundFilter>();
        alone.LowPassFilter.cutoffFrequency = 123;
        var log = new StringWriter();
        Console.SetOut(log);
        Engine.Frame(1);
        // With the list cleared there is no listener, so the frame logs one warning and leaves the
        // cutoff at 123.
        Assert.Equal("AudioListener is not set." + Environment.NewLine, log.ToString());
        Assert.Equal(123, alone.LowPassFilter.cutoffFrequency);
    }

    [Fact]
    public void GizmosDrawTheTrailOnlyInPlay()
    {
        var (filter, walk) = Scene();
        walk(0, 5);
        walk(3, 9);
        var log = new StringWriter();
        Console.SetOut(log);
        Engine.Call(filter, "OnDrawGizmosSelected");
        Application.isPlaying = false;
        Engine.Call(filter, "OnDrawGizmosSelected");
        // Only the play-mode call prints; the second call, made with isPlaying false, adds
        // nothing.
        Assert.Equal("""
            RGBA(0, 1, 0, 1) line (0.00, 0.00, 0.00) (0.00, 0.00, 5.00)
            RGBA(0, 1, 0, 1) cube (0.00, 0.00, 5.00) (0.10, 0.10, 0.10)
            RGBA(0, 1, 0, 1) line (0.00, 0.00, 5.00) (3.00, 0.00, 9.00)

            """, log.ToString());
    }

    [Fact]
    public void CutoffViewerShowsWholeHertz()
    {
        var (filter, walk) = Scene();
        var text = new GameObject().AddComponent<Text>();
        var viewer = text.gameObject.AddComponent<CutoffViewer>();
        Engine.Set(viewer, "_lowPassFilter", filter.LowPassFilter);
        Engine.Set(viewer, "_cutoffText", text);
        filter.DefaultCutoffFrequency = 1234.6f;
        walk(0, 5);
        Assert.Equal("1235", text.text);
    }

    [Fact]
    public void MoveControllerTurnsThenWalksAlongItsFacing()
    {
        Engine.Objects.Clear();
        var body = new GameObject();
        body.AddComponent<Rigidbody>();
        var mover = body.AddComponent<MoveController>();
        mover.RotateSpeed = 3;
        mover.WalkSpeed = 2;
        // Input.Axes is static and is not cleared afterwards, so these axis values stay in place
        // for later frames.
        Input.Axes["Mouse X"] = 30;
        Input.Axes["Vertical"] = 1;
        Engine.Frame(0.5f);
        Assert.True(Vector3.Distance(new(1, 0, 0), body.transform.position) < 1e-4f);
    }
}
