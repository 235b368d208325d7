using System;
using System.Collections.Generic;
using System.IO;

namespace libavewfsave
{
    /// <summary>
    /// Segmenting, duration and metadata. Every segmenting call raises ProgressUpdate with 0 first,
    /// then for each frame NewVideoBitmap (frame, its number, scene and time position) followed by
    /// ProgressUpdate with the share done; the sender of both is a libaveventhandler.
    /// </summary>
    public partial class libavsave
    {
        /// <summary>
        /// Frames at the given percentages of the duration; the list ends with -1. With NoSeek set
        /// the file is decoded from its start instead of seeking.
        /// </summary>
        public unsafe void GetPercentSegmentFrames(string fileName, int FileID, int Position, double duration, int* percents, int NoSeek)
        {
            OpenSegmentation(fileName, duration, NoSeek);
            List<double> times = new List<double>();
            for (int i = 0; percents[i] != -1; i++)
            {
                times.Add(pts->duration * percents[i] / 100.0);
            }
            SegmentFrames(FileID, Position, times);
        }

        /// <summary>
        /// A frame every interval seconds, from the start.
        /// </summary>
        public unsafe void GetTimeSegmentFrames(string fileName, int FileID, int Position, double duration, int interval, int NoSeek, int Acceleration)
        {
            if (interval <= 0)
                throw new ArgumentOutOfRangeException("interval");
            OpenSegmentation(fileName, duration, NoSeek);
            List<double> times = new List<double>();
            for (int i = 0; i * (double)interval < pts->duration; i++)
            {
                times.Add(i * (double)interval);
            }
            SegmentFrames(FileID, Position, times);
        }

        /// <summary>
        /// A frame at the start of every scene. sceneDetectionSensitivity is in percent: the higher,
        /// the smaller the picture change that starts a new scene.
        /// </summary>
        public unsafe void GetContentSegmentFrames(string fileName, int FileID, int Position, double duration, cTVSParameter param, int NoSeek, int Acceleration)
        {
            OpenSegmentation(fileName, duration, NoSeek);
            TVSData = new TVSDataset();
            TVSData.SceneStarts.Add(0);
            if (param.detectScenes)
            {
                TVSData.SceneStarts.AddRange(Module1.DetectScenes(pts, SensitivityThreshold(param.sceneDetectionSensitivity)));
            }
            SegmentFrames(FileID, Position, TVSData.SceneStarts);
        }

        /// <summary>
        /// A frame at the start of every scene, where a scene lasts at least frameLength frames;
        /// sensitivity is in percent as for GetContentSegmentFrames. tmpDir is the working folder
        /// of the run.
        /// </summary>
        public unsafe void GetContentNabletSegmentFrames(string fileName, string tmpDir, int FileID, int Position, double duration, int frameLength, int motionVector, int sensitivity, int NoSeek, int Acceleration)
        {
            OpenSegmentation(fileName, duration, NoSeek);
            TVSData = new TVSDataset();
            TVSData.SceneStarts.Add(0);
            double minLength = pts->fps > 0 ? frameLength / pts->fps : 0;
            foreach (double cut in Module1.DetectScenes(pts, SensitivityThreshold(sensitivity)))
            {
                if (cut - TVSData.SceneStarts[TVSData.SceneStarts.Count - 1] >= minLength)
                    TVSData.SceneStarts.Add(cut);
            }
            SegmentFrames(FileID, Position, TVSData.SceneStarts);
        }

        /// <summary>
        /// Reads title, comment, copyright and author of the file for GetMetaTitle and the others.
        /// </summary>
        public void GetMetaData(string fileName, int FileID, int Position)
        {
            Dictionary<string, string> tags = Module1.MetaData(fileName);
            if (tags == null)
                throw new IOException("Cannot open " + fileName);
            tags.TryGetValue("title", out MetaTitle);
            tags.TryGetValue("comment", out MetaComment);
            tags.TryGetValue("copyright", out MetaCopyright);
            if (!tags.TryGetValue("author", out MetaAuthor))
                tags.TryGetValue("artist", out MetaAuthor);
        }

        /// <summary>
        /// The duration in seconds, or -1 when the file cannot be opened.
        /// </summary>
        public double GetDuration(string fileName)
        {
            return Module1.Duration(fileName);
        }

        /// <summary>
        /// Opens the file for segmenting; the duration given (milliseconds) is used when the file
        /// tells none.
        /// </summary>
        private unsafe void OpenSegmentation(string fileName, double duration, int NoSeek)
        {
            if (Module1.OpenDecodingThread(pts, fileName, NoSeek) != 0)
                throw new IOException("Cannot open " + fileName);
            if (pts->duration <= 0)
                pts->duration = duration / 1000.0;
        }

        private static double SensitivityThreshold(int sensitivity)
        {
            return Math.Min(0.99, Math.Max(0.01, (100 - sensitivity) / 100.0));
        }

        /// <summary>
        /// Decodes a frame at each time and raises the events. Frames are numbered from 1 in the
        /// order of the times; a frame that cannot be decoded is left out, and the others keep
        /// their numbers. Each frame starts its own scene; scenes are numbered from 0, as the case
        /// file stores them (its first scene is scene 0).
        /// </summary>
        private unsafe void SegmentFrames(int FileID, int Position, List<double> times)
        {
            try
            {
                if (pts->saveevent != 0)
                {
                    Module1.delete(Module1.Ptr(pts->saveevent));
                }
                SaveEvent* ev = (SaveEvent*)Module1.@new(sizeof(SaveEvent));
                pts->saveevent = Module1.Key(ev);
                ev->FileID = FileID;
                ev->POSITIONID = Position;
                ev->Progress = 0;
                InvokeProcessUpdate();
                for (int i = 0; i < times.Count; i++)
                {
                    if (Module1.DecodeFrame(pts, ev, times[i]) == 0)
                    {
                        ev->frameno = i + 1;
                        ev->sceneno = i;
                        InvokeNewBitmapEvent();
                        Module1.ReleaseFrame(ev);
                    }
                    ev->Progress = (i + 1) * 100 / times.Count;
                    InvokeProcessUpdate();
                }
            }
            finally
            {
                Module1.CloseDecodingThread(pts);
            }
        }
    }
}
