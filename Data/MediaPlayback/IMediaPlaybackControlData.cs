/*
 * Controls one media item: prepare and optionally start it, read duration and position as numbers
 * or display text, seek, step forward or back, pause, resume, and choose which controls to show.
 */
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Data.MediaPlayback
{
	public interface IMediaPlaybackControlData
	{
		Task PrepareAndStartMediaAsync( bool startMedia );

		int GetMediaDuration();

		string GetMediaDurationDisplayable();

		int GetCurrentMediaPosition();

		string GetCurrentMediaPositionDisplayable();

		void SeekMediaPositionTo( int newPosition );

		void ChangeMediaCurrentPosition( bool forward );

		void PauseMedia();

		void StartMedia();

		bool IsPlaying();

		bool ShowTimeFlowControls();

		bool ShowForwardRewindControls();
	}
}
