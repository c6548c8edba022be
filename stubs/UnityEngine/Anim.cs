// Stand-in for UnityEngine's Animation and Animator: state holders, nothing moves.
namespace UnityEngine
{
	// Plays until stopped (the game's animations loop).
	public class Animation : Behaviour
	{
		bool playing;

		public bool isPlaying { get { return playing; } }

		public bool Play() {
			return playing = true;
		}

		public void Stop() {
			playing = false;
		}
	}

	public class Animator : Behaviour
	{
		public string stateName;

		public void Play(string stateName) {
			this.stateName = stateName;
		}
	}
}
