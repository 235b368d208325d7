/*
 * These xunit tests build a case database through CaseBuilder for each test and replay, step by
 * step, the calls the frames tab makes on clDatabase to split, merge, rename and delete scenes and
 * frames, and to reset and remove videos. Private helpers do the replay, then read the scene list
 * back and turn each row into a "count begin-end" string, which Span builds from seconds for
 * comparison. The class fixture only supplies the video file, and each test opens its own case, so
 * no database state carries between tests.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Forensic_Video_Report;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.Model;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// The scene and frame jobs of the frames tab (MainWindowViewModel.Screens.cs), run through
    /// clDatabase in the order their handlers call it. Every case holds a second video whose scene
    /// and frame IDs match the first one's, so a job that reaches past its video shows.
    /// </summary>
    public class SceneFrameTests : IClassFixture<CaseVideo>
    {
        /// <summary>
        /// One fixture instance serves the whole class; its file is added twice to every case, so
        /// both videos are the same file.
        /// </summary>
        private readonly CaseVideo _video;

        public SceneFrameTests(CaseVideo video)
        {
            _video = video;
            // xunit makes a new instance for each test, so this runs before every test body,
            // including the one that creates VideoItem objects.
            WpfOnMono.Install();
        }

        /// <summary>
        /// Scene 0 holds frames at 0-3 s, scene 1 at 4-5 s. (No signature names VideoItem: xunit
        /// reads them before WpfOnMono is installed.)
        /// </summary>
        private static void AddScenes(clDatabase db, int videoId)
        {
            // s is both the frame's second and its red level (0 to 200 in steps of 40, within a
            // byte); seconds 0-3 go to scene 0 and 4-5 to scene 1, six frames in all.
            for (int s = 0; s < 6; s++)
                CaseBuilder.AddFrame(db, videoId, s < 4 ? 0 : 1, s, Color.FromArgb(40 * s, 0, 0));
        }

        private int[] TwoVideos(clDatabase db)
        {
            // The IDs are kept in the order added, so v[0] is the video each test changes and v[1]
            // is the control that must stay as built.
            int[] ids = { CaseBuilder.AddVideo(db, _video.File).Id, CaseBuilder.AddVideo(db, _video.File).Id };
            AddScenes(db, ids[0]);
            AddScenes(db, ids[1]);
            return ids;
        }

        private static DataTable Scenes(clDatabase db, int videoId)
        {
            DataTable scenes = null, frames = null;
            // ReadSceneDB fills both tables, but only the scene list is returned; the assert fails
            // the test if the read reports failure.
            Assert.True(db.ReadSceneDB(videoId, ref scenes, ref frames));
            return scenes;
        }

        private static DataTable Frames(clDatabase db, int videoId, int sceneId)
        {
            DataTable frames = new DataTable();
            Assert.True(db.ReadFramesDB(videoId, sceneId, ref frames));
            return frames;
        }

        /// <summary>
        /// framestotal, timestampbegin and timestampend of each scene, in list order.
        /// </summary>
        private static object[] Spans(DataTable scenes)
        {
            // Joining the three columns into one string lets a whole scene list be checked against
            // Span values with a single Assert.Equal.
            return scenes.Rows.Cast<DataRow>().Select(r => (object)(r["framestotal"] + " " + r["timestampbegin"] + "-" + r["timestampend"])).ToArray();
        }

        private static object Span(int frames, double from, double to)
        {
            // new DateTime() is tick 0 with unspecified kind, so ToBinary gives plain ticks:
            // Span(2, 0, 1) is "2 0-10000000", one second being ten million ticks.
            return frames + " " + new DateTime().AddSeconds(from).ToBinary() + "-" + new DateTime().AddSeconds(to).ToBinary();
        }

        /// <summary>
        /// MainWindowViewModel.UpdateSceneItems.
        /// </summary>
        private static void UpdateSceneItems(clDatabase db, int VideoID, int SceneID)
        {
            DataTable SceneDT = new DataTable();
            // The first and last rows give the scene's begin and end, and the row count gives
            // framestotal; an empty scene is left as it was.
            db.ReadFramesDB_onlyShort(VideoID, SceneID, ref SceneDT);
            if (SceneDT.Rows.Count > 0)
                db.UpdateScene_Sceneitems(VideoID, SceneID, (long)SceneDT.Rows[0]["timeposition"], (long)SceneDT.Rows[SceneDT.Rows.Count - 1]["timeposition"], SceneDT.Rows.Count);
        }

        /// <summary>
        /// ExecuteSplitFrame, Frame being a row of the frame page.
        /// </summary>
        private static bool SplitFrame(clDatabase db, int VideoID, DataRow Frame)
        {
            // SCENEID comes back boxed as Int64, so it is unboxed to long before it is narrowed to
            // int.
            int SceneID = (int)(Int64)Frame["SCENEID"];
            long TimePosition = (long)Frame["timeposition"];
            DataTable Before = new DataTable();
            // Frames before this one's time decide whether a split is possible; with none, the
            // frame opens its scene and nothing is changed.
            db.ReadFramesDB_toTime(VideoID, SceneID, ref Before, TimePosition - 1);
            if (Before.Rows.Count == 0)
                return false;
            int NewSceneID = 0;
            // Takes the lowest scene ID with no scene rows: with scenes 0 and 1 present, the new
            // scene gets 2.
            while (db.ScenesCountDB(VideoID, NewSceneID) > 0)
                NewSceneID++;
            // Frames are moved to the new ID before After is read, because After is read under
            // NewSceneID.
            db.UpdateFramesDB_fromTime(VideoID, SceneID, NewSceneID, TimePosition);
            DataTable After = new DataTable();
            db.ReadFramesDB_fromTime(VideoID, NewSceneID, ref After, TimePosition);
            // The thumbnail is made from the split frame's own image bytes, resized to 200.
            Bitmap Thumb = db.ResizeImage(new Bitmap(Image.FromStream(new MemoryStream((byte[])Frame["frame"]))), 200);
            // The new scene runs from the split frame's time to the time of the last After row,
            // and its frame count is After's row count.
            SceneItem NewScene = new SceneItem(VideoID, NewSceneID, DateTime.FromBinary(TimePosition), DateTime.FromBinary((long)After.Rows[After.Rows.Count - 1]["timeposition"]), Thumb);
            Assert.True(db.InsertScene_Scene(NewScene, After.Rows.Count));
            NewScene.Dispose();
            // The old scene is measured again so its end and count shrink: splitting scene 0 at 2
            // s leaves it at 2 frames, 0-1 s.
            UpdateSceneItems(db, VideoID, SceneID);
            return true;
        }

        /// <summary>
        /// ExecuteMergeScene: Direction -1 joins the selected scene with the one before, 1 with
        /// the one after.
        /// </summary>
        private static void MergeScene(clDatabase db, int VideoID, int SelectedSceneIndex, int Direction)
        {
            DataTable SceneTable = Scenes(db, VideoID);
            // Indexes are positions in the scene list, not scene IDs: index 1 with Direction -1
            // gives Other 0, so row 0 is kept and row 1 is dropped.
            int Other = SelectedSceneIndex + Direction;
            int First = Math.Min(SelectedSceneIndex, Other);
            int KeepID = (int)(Int64)SceneTable.Rows[First]["SCENEID"];
            int DropID = (int)(Int64)SceneTable.Rows[Math.Max(SelectedSceneIndex, Other)]["SCENEID"];
            // Frames are moved into the kept scene before the dropped scene's row is removed; the
            // kept row itself is untouched, so its name stays.
            Assert.True(db.UpdateFramesDB_AllFrames(VideoID, DropID, KeepID));
            Assert.True(db.RemoveSceneDB(VideoID, DropID));
            UpdateSceneItems(db, VideoID, KeepID);
        }

        /// <summary>
        /// ExecuteDeleteFrame.
        /// </summary>
        private static void DeleteFrame(clDatabase db, int VideoID, DataRow Frame)
        {
            int SceneID = (int)(Int64)Frame["SCENEID"];
            // The frame is removed by video and frame ID together, since the second video has the
            // same frame IDs.
            Assert.True(db.RemoveSingleFrameDB(VideoID, (int)(Int64)Frame["FRAMEID"]));
            // Once the scene's last frame is gone its scene row goes too; otherwise its span is
            // measured again and its picture is taken from its first remaining frame.
            if (db.FramesCountDB(VideoID, SceneID) == 0)
            {
                db.RemoveSceneDB(VideoID, SceneID);
            }
            else
            {
                UpdateSceneItems(db, VideoID, SceneID);
                db.UpdateScene_SceneThumbFromFirstFrame(VideoID, SceneID);
            }
        }

        [Fact]
        public void SplitFrame_StartsANewSceneAtTheFrame_ListedAfterItsOwn_AndNotAtTheScenesFirstFrame()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-SPLIT");
            int[] v = TwoVideos(db);

            // The page of scene 0 as the frames tab shows it (100 a page).
            DataTable page = new DataTable();
            Assert.True(db.ReadFramesDB(v[0], 0, ref page, 0, 100));
            // Row 0 is the frame at 0 s, the first of its scene, so the split is refused and the
            // video still has two scenes.
            Assert.False(SplitFrame(db, v[0], page.Rows[0]));
            Assert.Equal(2, db.ScenesCountDB(v[0]));

            // Row 2 is the frame at 2 s, so scene 0 keeps 0-1 s and the new scene takes 2-3 s.
            Assert.True(SplitFrame(db, v[0], page.Rows[2]));
            DataTable scenes = Scenes(db, v[0]);
            Assert.Equal(new[] { Span(2, 0, 1), Span(2, 2, 3), Span(2, 4, 5) }, Spans(scenes));
            // The scene ID is the lowest free one; its frames are those from 2 s on.
            Assert.Equal(2L, scenes.Rows[1]["SCENEID"]);
            Assert.Equal(new object[] { "00:00:02.000", "00:00:03.000" }, Frames(db, v[0], 2).Rows.Cast<DataRow>().Select(r => r["timestamp"]).ToArray());
            Assert.Equal(2, db.FramesCountDB(v[0], 0));
            // The second video still shows its original 4 and 2 frame scenes.
            Assert.Equal(new[] { Span(4, 0, 3), Span(2, 4, 5) }, Spans(Scenes(db, v[1])));
        }

        [Fact]
        public void MergeScene_TheEarlierSceneKeepsItsNameAndTakesTheOthersFrames_BothWays()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-MERGE");
            int[] v = TwoVideos(db);
            DataTable page = new DataTable();
            Assert.True(db.ReadFramesDB(v[0], 0, ref page, 0, 100));
            Assert.True(SplitFrame(db, v[0], page.Rows[2]));
            // Scene 0 is named before the merges so the test can check that the name survives both
            // of them.
            Assert.True(db.UpdateScene_SceneSceneName(v[0], 0, "Gate"));

            // The second scene (2-3 s) merged left into the first, then the first merged right
            // with the one at 4-5 s.
            MergeScene(db, v[0], 1, -1);
            DataTable scenes = Scenes(db, v[0]);
            Assert.Equal(new[] { Span(4, 0, 3), Span(2, 4, 5) }, Spans(scenes));
            Assert.Equal("Gate", scenes.Rows[0]["Name"]);
            MergeScene(db, v[0], 0, 1);
            scenes = Scenes(db, v[0]);
            Assert.Equal(new[] { Span(6, 0, 5) }, Spans(scenes));
            // SCENEID is read back as a long, hence 0L.
            Assert.Equal(new object[] { 0L, "Gate" }, new[] { scenes.Rows[0]["SCENEID"], scenes.Rows[0]["Name"] });
            Assert.Equal(6, db.FramesCountDB(v[0], 0));
            Assert.Equal(new[] { Span(4, 0, 3), Span(2, 4, 5) }, Spans(Scenes(db, v[1])));
        }

        [Fact]
        public void SceneName_ChangesTheOneSceneOfThatVideo()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-NAME");
            int[] v = TwoVideos(db);
            Assert.True(db.UpdateScene_SceneSceneName(v[0], 1, "Exit"));
            // The unnamed scene with ID 0 reads as "Scene 1", and the second video keeps both of
            // its names.
            Assert.Equal(new object[] { "Scene 1", "Exit" }, Scenes(db, v[0]).Rows.Cast<DataRow>().Select(r => r["Name"]).ToArray());
            Assert.Equal(new object[] { "Scene 1", "Scene 2" }, Scenes(db, v[1]).Rows.Cast<DataRow>().Select(r => r["Name"]).ToArray());
        }

        [Fact]
        public void DeleteScene_RemovesTheSceneWithItsFramesOnly()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-DELSCENE");
            int[] v = TwoVideos(db);
            // Removing scene 0 takes its four frames, leaving two in this video and all six in the
            // other.
            Assert.True(db.RemoveSceneAndFrameDB(v[0], 0));
            Assert.Equal(new[] { Span(2, 4, 5) }, Spans(Scenes(db, v[0])));
            Assert.Equal(2, db.FramesCountDB(v[0]));
            Assert.Equal(6, db.FramesCountDB(v[1]));
        }

        [Fact]
        public void DeleteFrame_TheNextFrameStartsTheScene_AndTheLastFrameTakesTheSceneAlong()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-DELFRAME");
            int[] v = TwoVideos(db);
            // The frames are read before the delete, so row 1 still holds the bytes of the frame
            // at 1 s for the picture check.
            DataTable scene0 = Frames(db, v[0], 0);
            DeleteFrame(db, v[0], scene0.Rows[0]);
            DataTable scenes = Scenes(db, v[0]);
            Assert.Equal(new[] { Span(3, 1, 3), Span(2, 4, 5) }, Spans(scenes));
            // The scene's picture is now the frame at 1 s.
            Assert.Equal((byte[])scene0.Rows[1]["frame"], (byte[])scenes.Rows[0]["sceneframe"]);

            // The scene's frames are read once into a table; deleting its second and last frame
            // also removes scene 1.
            foreach (DataRow frame in Frames(db, v[0], 1).Rows)
                DeleteFrame(db, v[0], frame);
            Assert.Equal(new[] { Span(3, 1, 3) }, Spans(Scenes(db, v[0])));
            Assert.Equal(new[] { Span(4, 0, 3), Span(2, 4, 5) }, Spans(Scenes(db, v[1])));
        }

        [Fact]
        public void ResetFrames_EmptiesTheVideo_WhichThenCountsAsWithoutFrames()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-RESET");
            VideoItem[] v = { CaseBuilder.AddVideo(db, _video.File), CaseBuilder.AddVideo(db, _video.File) };
            AddScenes(db, v[0].Id);
            AddScenes(db, v[1].Id);
            // Both videos are first stored as having frames, so the check below can show that only
            // v[0] changes.
            v[0].IsHasFrames = v[1].IsHasFrames = true;
            Assert.True(db.UpdateVideoDB_Progress(v[0]) && db.UpdateVideoDB_Progress(v[1]));

            // ExecuteResetFrames, then ReloadScenes.
            Assert.True(db.RemoveFramesDB(v[0]));
            Assert.Equal(0, Scenes(db, v[0].Id).Rows.Count);
            // This repeats the reload step: a video with no frames left is stored as having none.
            if (db.FramesCountDB(v[0].Id) <= 0)
            {
                v[0].IsHasFrames = false;
                db.UpdateVideoDB_Progress(v[0]);
            }

            DataTable videos = new DataTable();
            Assert.True(db.ReadDBPage(ref videos, 0, 10));
            // HASFRAMES reads back as long 0 or 1, and the page lists the videos in the order they
            // were added.
            Assert.Equal(new object[] { 0L, 1L }, new[] { videos.Rows[0]["HASFRAMES"], videos.Rows[1]["HASFRAMES"] });
            Assert.Equal(6, db.FramesCountDB(v[1].Id));
        }

        [Fact]
        public void RemoveVideo_LeavesNothingOfIt_AndTheNextVideoMovesUpTheList()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-REMOVE");
            int[] v = TwoVideos(db);
            Assert.True(db.RemoveVideoDB(v[0]));

            Assert.Equal(1, db.RowsCountDB());
            DataTable videos = new DataTable();
            Assert.True(db.ReadDBPage(ref videos, 0, 10));
            Assert.Single(videos.Rows);
            // The remaining video is renumbered to row 1 in the page.
            Assert.Equal(new object[] { (long)v[1], 1L }, new[] { videos.Rows[0]["VIDEOID"], videos.Rows[0]["ROWNUM"] });
            Assert.Equal(0, db.FramesCountDB(v[0]));
            Assert.Equal(0, db.ScenesCountDB(v[0]));
            Assert.Equal(6, db.FramesCountDB(v[1]));
        }
    }
}
