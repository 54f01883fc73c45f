using System;
using EasyMuffledSound;
using UnityEngine;
using Xunit;

public class Tests
{
    // Source with the filter at the origin, a wall from x 1 to 3 and z 4 to 6, and a listener that walk(x, z) moves before one frame.
    static (MuffledSoundFilter, Func<float, float, float>) Scene()
    {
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
    public void ListenerInSightGetsDefaultCutoff()
    {
        var (filter, walk) = Scene();
        Assert.Equal(filter.DefaultCutoffFrequency, walk(0, 5));
    }
}
