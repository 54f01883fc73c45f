// The host's part: builds the sample scene, runs one frame (one second) a line of "Horizontal Vertical MouseX" axes
// from standard input and prints the player's position and the viewer's text, then the filter's gizmos.
using System;
using System.Linq;
using EasyMuffledSound;
using EasyMuffledSound.Samples;
using UnityEngine;
using UnityEngine.UI;

var player = new GameObject();
player.transform.position = new(0, 0, -3);
player.AddComponent<AudioListener>();
player.AddComponent<Rigidbody>();
player.AddComponent<MoveController>();

var source = new GameObject().AddComponent<MuffledSoundFilter>();

var wall = new GameObject();
wall.AddComponent<BoxCollider>();
wall.transform.position = new(5.25f, 0, 3);
wall.transform.localScale = new(9.5f, 1, 2);

var viewer = new GameObject();
var text = viewer.AddComponent<Text>();
var cutoffViewer = viewer.AddComponent<CutoffViewer>();
Engine.Set(cutoffViewer, "_lowPassFilter", source.LowPassFilter);
Engine.Set(cutoffViewer, "_cutoffText", text);

string[] axes = { "Horizontal", "Vertical", "Mouse X" };
for (string line; (line = Console.ReadLine()) != null;)
{
	var values = (line + " 0 0 0").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
	for (int i = 0; i < axes.Length; i++)
	{
		Input.Axes[axes[i]] = values[i];
	}
	Engine.Frame(1);
	Console.WriteLine($"{player.transform.position} {text.text}");
}
Engine.Call(source, "OnDrawGizmosSelected");
