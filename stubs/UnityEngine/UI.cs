// Stand-in for the Unity engine's UI text and assertions: only what the scripts name.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
