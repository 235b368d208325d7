namespace libavewf
{
	/// <summary>
	/// The player state, sent as the sender of libav.VideoStateUpdate. The player window reads the
	/// SDL names, its view model the others; names that mean the same state share a value.
	/// libav_video_mute writes 5 (FullscreenChange), after which the view model rereads volume and
	/// mute.
	/// </summary>
	public enum VideoStatus
	{
		NONE = 0,
		PLAY = 1,
		Playing = 1,
		Paused = 2,
		Stopped = 3,
		SDL_EVENT_QUIT = 4,
		Closed = 4,
		FullscreenChange = 5,
		SDL_EVENT_TIME_UP = 6,
		EndReached = 6,
		SDL_EVENT_HELPPAGELOADED = 7
	}
}
