// Stand-in for Dark Tonic's Master Audio: plays nothing and logs the sound or playlist that would play.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaySoundResult { }

	public class MasterAudio : MonoBehaviour
	{
		/// <summary>Muted sound effects (mixer) or music (playlists) are logged as muted.</summary>
		public static bool MixerMuted { get; set; }
		public static bool PlaylistsMuted { get; set; }

		/// <summary>Nothing is played, so there is no result (as Master Audio answers when a sound does not play).</summary>
		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null)
		{
			Debug.Log("MasterAudio: play sound " + sType + (MixerMuted ? " (muted)" : ""));
			return null;
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null) =>
			PlaySound(sType, volumePercentage, pitch, delaySoundTime, variationName) != null;

		public static void StopAllOfSound(string sType) => Debug.Log("MasterAudio: stop sound " + sType);

		public static void StartPlaylist(string playlistName) => Debug.Log("MasterAudio: start playlist " + playlistName + (PlaylistsMuted ? " (muted)" : ""));
	}
}
