/*
 * Calls each pipe service object directly and checks two things: that the call returns true, and
 * that the matching notify singleton raises its event with the data passed in. Each test attaches
 * its handler to the singleton's instance and removes it in a finally block, so a failing call
 * leaves no handler behind for later tests. The segmentation test first sends its frame through a
 * DataContractSerializer round trip. The bitmap and fields it checks are therefore those that
 * survive serialisation.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using EWF.NetNamedPipeBinding;
using libavewfsave;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// Each service's call reaches the host through its notify instance. Mono's WCF cannot open a
    /// named-pipe client, so the services are called in-process.
    /// </summary>
    public class PipeServiceTests
    {
        [Fact]
        public void MessageReachesEWFNotify()
        {
            string received = null;
            EventHandler handler = (s, e) => received = ((EWFNotify)s).Message;
            EWFNotify.Instance.MessageChanged += handler;
            try
            {
                Assert.True(new EWFService().Message("FenreVik closed"));
            }
            finally
            {
                EWFNotify.Instance.MessageChanged -= handler;
            }
            Assert.Equal("FenreVik closed", received);
        }

        [Fact]
        public void ManualDataTableReachesEWFPlayNotifyWithItsIds()
        {
            DataTable table = new DataTable("snap");
            table.Columns.Add("timeposition", typeof(double));
            table.Rows.Add(1.5);
            string received = null;
            EventHandler handler = (s, e) =>
            {
                EWFPlayNotify n = (EWFPlayNotify)s;
                // Joins the two ids and the first row's time, so the whole delivery is checked in
                // one string: 12/4/1.5.
                received = n.FileID + "/" + n.POSITION + "/" + n.ManualDataTable.Rows[0]["timeposition"];
            };
            EWFPlayNotify.Instance.ManualDataTableChanged += handler;
            try
            {
                Assert.True(new EWFPlayService().ManualDataTable(12, 4, table));
            }
            finally
            {
                EWFPlayNotify.Instance.ManualDataTableChanged -= handler;
            }
            Assert.Equal("12/4/1.5", received);
        }

        [Fact]
        public void SegmenterFrameSurvivesTheContractAndReachesEWFSegmentationNotify()
        {
            // The position is two seconds after DateTime tick zero, so its TimeOfDay reads back as
            // 2. The one known pixel shows that the bitmap's content survived, not just its size.
            libaveventhandler sent = new libaveventhandler { FileID = 12, POSITIONID = 4, frameno = 2, sceneno = 2, position = new DateTime(0).AddSeconds(2), Frame = new Bitmap(32, 24) };
            sent.Frame.SetPixel(3, 5, Color.FromArgb(255, 10, 20, 30));

            // What the pipe does to the parameter: the data contract serializer WCF uses.
            DataContractSerializer serializer = new DataContractSerializer(typeof(libaveventhandler));
            MemoryStream ms = new MemoryStream();
            serializer.WriteObject(ms, sent);
            ms.Position = 0;
            libaveventhandler arrived = (libaveventhandler)serializer.ReadObject(ms);

            string received = null;
            EventHandler handler = (s, e) =>
            {
                EWFSegmentationNotify n = (EWFSegmentationNotify)s;
                libaveventhandler d = n.libavewfsaveData;
                // The expected order is: ids 12 and 4, the T3P and IsProgress flags true and
                // false, progress 0, frame and scene 2, 2 seconds, Size.ToString of 32x24, then
                // the pixel match.
                received = string.Join("/", n.FileID, n.POSITION, n.T3P, n.IsProgress, n.Progress, d.frameno, d.sceneno,
                    d.position.TimeOfDay.TotalSeconds, d.Frame.Size, d.Frame.GetPixel(3, 5).ToArgb() == Color.FromArgb(255, 10, 20, 30).ToArgb());
            };
            EWFSegmentationNotify.Instance.LibavewfsaveDataChanged += handler;
            try
            {
                Assert.True(new EWFSegmentationService().LibavewfsaveData(12, 4, true, false, arrived, 0));
            }
            finally
            {
                EWFSegmentationNotify.Instance.LibavewfsaveDataChanged -= handler;
            }
            Assert.Equal("12/4/True/False/0/2/2/2/{Width=32, Height=24}/True", received);
        }
    }
}
