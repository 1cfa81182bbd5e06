// Stand-in for Timeline (UnityEngine.Playables): a PlayableDirector whose Play and Pause are printed.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused, Playing
    }

    public class PlayableDirector : Behaviour
    {
        public PlayState state;

        public void Play()
        {
            state = PlayState.Playing;
            Engine.Log("timeline Play " + name);
        }

        public void Pause()
        {
            state = PlayState.Paused;
            Engine.Log("timeline Pause " + name);
        }
    }
}
