using System.Data;
using System.IO;
using System.Linq;
using Forensic_Video_Report;
using Forensic_Video_Report.MediaInfoLib;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// VideoItem reads a video's media information through MediaInfo (libmediainfo) into the
    /// Standard template of MediaInfoDataSet, as the program does when a video is added.
    /// </summary>
    public class MediaInfoTests : IClassFixture<CaseVideo>
    {
        private readonly CaseVideo _video;

        public MediaInfoTests(CaseVideo video)
        {
            _video = video;
            WpfOnMono.Install();
        }

        /// <summary>
        /// The value of the key in the table, or null when the row is hidden.
        /// </summary>
        private static string Value(DataSet mds, string table, string key)
        {
            MediaInfoDataSet.MediaInfoRow row = mds.Tables[table].Rows.Cast<MediaInfoDataSet.MediaInfoRow>().Single(r => r.Key == key);
            return row.Set ? row.Value : null;
        }

        [Fact]
        public void VideoItem_ReadsTheVideosMediaInfo()
        {
            VideoItem video = new VideoItem(_video.File, 1, 1, false);
            DataSet mds = video.GetMediaInfo;

            Assert.True(video.IsExisting);
            Assert.Equal("AVI", Value(mds, "GeneralMediaInfoDataTable", "Format"));
            Assert.Equal("4100", Value(mds, "GeneralMediaInfoDataTable", "Duration"));
            Assert.Equal("160", Value(mds, "VideoMediaInfoDataTable", "Width"));
            Assert.Equal("120", Value(mds, "VideoMediaInfoDataTable", "Height"));
            Assert.Equal("41", Value(mds, "VideoMediaInfoDataTable", "FrameCount"));
            Assert.Equal("MPEG Audio", Value(mds, "AudioMediaInfoDataTable", "Format"));
            Assert.Equal("44100", Value(mds, "AudioMediaInfoDataTable", "SamplingRate"));
            // A parameter the file does not have is hidden.
            Assert.Null(Value(mds, "GeneralMediaInfoDataTable", "GPSPosition"));

            // The item's own fields come from the same reading.
            Assert.Equal("00:00:04.100", video.Duration);
            Assert.Equal(41, video.FramesCountInt);
            Assert.Equal("MPEG-4 Visual", video.CodecVideo);
            Assert.Equal("MPEG Audio", video.CodecAudio);
            Assert.Equal("parking lot.avi", video.FileName);
            Assert.EndsWith(" KB", video.FileSize);
            // The grid views list only the rows shown.
            Assert.Equal(mds.Tables["VideoMediaInfoDataTable"].Rows.Cast<MediaInfoDataSet.MediaInfoRow>().Count(r => r.Set), video.GetVideoMediaInfo.Count);
            Assert.True(video.GetVideoMediaInfo.Count > 0);
        }

        [Fact]
        public void VideoItem_OfAMissingFile_HasNoMediaInfo()
        {
            VideoItem video = new VideoItem(Path.Combine(_video.Dir, "gone.avi"), 1, 1, false);

            Assert.False(video.IsExisting);
            Assert.Equal("0 Byte", video.FileSize);
            Assert.Equal(0, video.GetGeneralMediaInfo.Count + video.GetVideoMediaInfo.Count + video.GetAudioMediaInfo.Count);
            Assert.Equal(0, video.DurationLong);
            Assert.False(video.isTrueAntiStegano);
        }
    }
}
