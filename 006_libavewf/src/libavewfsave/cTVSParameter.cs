using System;

namespace libavewfsave
{
	/// <summary>
	/// Settings for content (scene/shot) segmentation, handed to GetContentSegmentFrames.
	/// </summary>
	[Serializable]
	public class cTVSParameter
	{
		public bool detectScenes;
		public bool detectSubShots;
		public bool hardCutDetectionOnly;
		public int sceneDetectionSensitivity;
		public int shotDetectionSensitivity;
		public int subShotDetectionSensitivity;
		public int tvsMode;
	}
}
