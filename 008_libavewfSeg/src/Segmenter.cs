/*
 * Runs one segmentation job for a video described on the command line and reports results over a
 * local named pipe. The constructor parses the arguments into fields and picks an Execute method
 * by mode number. Each Execute method creates a libavsave, subscribes ProgressChange and NewBitmap
 * to its events, makes one Get...SegmentFrames call, then unsubscribes. Both handlers open a fresh
 * channel to the same pipe endpoint for each event and forward the stored ID, Position and T3P
 * flag. Failures at every stage are caught and dropped.
 */
using System;
using System.Threading;
using System.IO;
using System.ServiceModel;
using EWF.NetNamedPipeBinding.Interfaces;

using libavewfsave;

namespace libavewfSeg
{
    public class Segmenter
    {

        /// <summary>
        /// The constructor sets these fields once; the Execute methods and both event handlers then
        /// read them.
        /// </summary>
        private string _filename = "";
        private int _ID = -1;
        private int _Position = -1;
        private double _duration;

        /// <summary>
        /// Filled only in mode 4 and handed whole to GetContentSegmentFrames.
        /// </summary>
        private cTVSParameter _param = new cTVSParameter();


        /// <summary>
        /// Set to true only in the triple mode; both handlers send it with every report.
        /// </summary>
        bool T3P;

        /// <summary>
        /// Mode 5 settings, taken from args[5] to args[7] and passed unchanged to
        /// GetContentNabletSegmentFrames.
        /// </summary>
        private int _NableFrameLength;
        private int _NabletMotionVector;
        private int _NabletSensitivity;

        /// <summary>
        /// Highest progress seen so far; it starts below 0 so that a first report of 0 is
        /// forwarded.
        /// </summary>
        private int _LastProgress = -1;


        /// <summary>
        /// Values count from 0 in declaration order; the switch uses the first three by name and 4
        /// and 5 as literals.
        /// </summary>
        enum SegmentSelector
        {
            Triple,
            Percent,
            Time,
            Content,
            ContentNablet
        };

        /// <summary>
        /// Expected layout: args[0] file name, args[1] ID, args[2] duration, args[3] position,
        /// args[4] mode, then mode-specific integers from args[5]. A missing or unparsable argument
        /// throws before any Execute call, and the catch below swallows it, so no segmenting runs.
        /// With no arguments nothing happens.
        /// </summary>
        public Segmenter(string[] args)
        {
            try
            {

                if (args.Length > 0)
                {
                    _filename = args[0];
                    _ID = Convert.ToInt32(args[1]);
                    _duration = Convert.ToDouble(args[2]);
                    _Position = Convert.ToInt32(args[3]);


                    switch (Convert.ToInt32(args[4]))
                    {
                        case (int)SegmentSelector.Triple:
                            {
                                T3P = true;
                                // Three percentages, plus args[8] passed through as NoSeek.
                                ExecuteSegmenterTriple(Convert.ToInt32(args[5]), Convert.ToInt32(args[6]), Convert.ToInt32(args[7]), Convert.ToInt32(args[8]));
                            }
                            break;

                        case (int)SegmentSelector.Percent:
                            {

                                ExecuteSegmenterTPX(Convert.ToInt32(args[5]), Convert.ToInt32(args[6]));
                            }
                            break;

                        case (int)SegmentSelector.Time:
                            {

                                ExecuteSegmenterTS(Convert.ToInt32(args[5]));
                            }
                            break;

                        // Mode 4 turns on scene detection with sub-shots and hard-cut-only off,
                        // reading three sensitivities and tvsMode from args[5] to args[8].
                        case 4:
                            {

                                _param.detectScenes = true;

                                _param.detectSubShots = false;
                                _param.hardCutDetectionOnly = false;
                                _param.sceneDetectionSensitivity = Convert.ToInt32(args[5]);
                                _param.shotDetectionSensitivity = Convert.ToInt32(args[6]);
                                _param.subShotDetectionSensitivity = Convert.ToInt32(args[7]);
                                _param.tvsMode = Convert.ToInt32(args[8]);


                                ExecuteSegmenterCS();
                            }
                            break;

                        case 5:
                            {
                                _NableFrameLength = Convert.ToInt32(args[5]);
                                _NabletMotionVector = Convert.ToInt32(args[6]);
                                _NabletSensitivity = Convert.ToInt32(args[7]);

                                ExecuteSegmenterCSN();
                            }
                            break;

                        // Any other mode number leaves the process to end without segmenting.
                        default:
                            break;
                    }






                }
            }
            catch
            { }
        }



        /// <summary>
        /// Sends exactly the three given percentages. The array ends with -1, as the one from
        /// ExecuteSegmenterTPX does, since only a pointer and no length is passed.
        /// </summary>
        public unsafe void ExecuteSegmenterTriple(int _percent1, int _percent2, int _percent3, int NoSeek)
        {
            try
            {
                // The handlers are attached before the Get call so that events raised during it
                // reach this instance.
                libavsave _SegmentServer = new libavsave(true);

                // Events anmelden
                _SegmentServer.ProgressUpdate += new EventHandler(ProgressChange);
                _SegmentServer.NewVideoBitmap += new EventHandler(NewBitmap);

                int[] _ParamArray = { _percent1, _percent2, _percent3, -1 };

                // fixed pins the array so the garbage collector cannot move it while
                // GetPercentSegmentFrames holds the pointer.
                fixed (int* _p = &_ParamArray[0])
                {
                    try
                    {
                        _SegmentServer.GetPercentSegmentFrames(_filename, _ID, _Position, _duration, _p, NoSeek);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Events abmelden
                _SegmentServer.NewVideoBitmap -= new EventHandler(NewBitmap);
                // Removing with a new delegate works because delegate equality compares target and
                // method, so this detaches the handler added above.
                _SegmentServer.ProgressUpdate -= new EventHandler(ProgressChange);
            }
            catch
            { }
        }

        /// <summary>
        /// Builds evenly spaced start percentages with integer division. With _Segments 4 the step
        /// is 25 and the array is [0, 25, 50, 75, -1]. With _Segments 3 the step is 33 and the
        /// array is [0, 33, 66, -1].
        /// </summary>
        public unsafe void ExecuteSegmenterTPX(int _Segments, int NoSeek)
        {
            try
            {
                int[] _ParamArray = new int[_Segments + 1];
                int _x = 100 / _Segments;
                int _y = 0;
                for (int _i = 0; _i < _Segments + 1; _i++)
                {
                    _ParamArray[_i] = _y;
                    _y = _y + _x;
                }
                // Overwrites the last computed value (100 in the 4-segment case) with the -1 end
                // entry.
                _ParamArray[_Segments] = -1;

                Thread.Sleep(10);


                libavsave _SegmentServer = new libavsave(true);

                // Events anmelden
                _SegmentServer.ProgressUpdate += new EventHandler(ProgressChange);
                _SegmentServer.NewVideoBitmap += new EventHandler(NewBitmap);

                fixed (int* _p = &_ParamArray[0])
                {
                    try
                    {
                        _SegmentServer.GetPercentSegmentFrames(_filename, _ID, _Position, _duration, _p, NoSeek);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Events abmelden
                _SegmentServer.NewVideoBitmap -= new EventHandler(NewBitmap);
                _SegmentServer.ProgressUpdate -= new EventHandler(ProgressChange);
            }
            catch
            { }
        }

        /// <summary>
        /// _timesegment goes to GetTimeSegmentFrames unchanged, with 0 for both trailing arguments.
        /// </summary>
        public void ExecuteSegmenterTS(int _timesegment)
        {
            try
            {
                Thread.Sleep(10);

                libavsave _SegmentServer = new libavsave(true);

                // Events anmelden
                _SegmentServer.ProgressUpdate += new EventHandler(ProgressChange);
                _SegmentServer.NewVideoBitmap += new EventHandler(NewBitmap);

                try
                {
                    _SegmentServer.GetTimeSegmentFrames(_filename, _ID, _Position, _duration, _timesegment, 0, 0);
                }
                catch (Exception)
                {
                }

                // Events abmelden
                _SegmentServer.NewVideoBitmap -= new EventHandler(NewBitmap);
                _SegmentServer.ProgressUpdate -= new EventHandler(ProgressChange);
            }
            catch
            { }
        }

        /// <summary>
        /// Relies on the _param values the constructor set in mode 4; called any other way, it
        /// sends a default cTVSParameter.
        /// </summary>
        public void ExecuteSegmenterCS()
        {
            try
            {
                Thread.Sleep(10);

                libavsave _SegmentServer = new libavsave(true);

                // Events anmelden
                _SegmentServer.ProgressUpdate += new EventHandler(ProgressChange);
                _SegmentServer.NewVideoBitmap += new EventHandler(NewBitmap);

                try
                {
                    _SegmentServer.GetContentSegmentFrames(_filename, _ID, _Position, _duration, _param, 0, 0);
                }
                catch (Exception)
                {
                }

                // Events abmelden
                _SegmentServer.NewVideoBitmap -= new EventHandler(NewBitmap);
                _SegmentServer.ProgressUpdate -= new EventHandler(ProgressChange);
            }
            catch
            { }
        }

        public void ExecuteSegmenterCSN()
        {
            try
            {
                // A new GUID-named folder under the temp path for each run, built by concatenation
                // with a trailing backslash; nothing here deletes it afterwards.
                string _idString = Path.GetTempPath() + Guid.NewGuid().ToString() + "\\";
                Directory.CreateDirectory(_idString);

                libavsave _SegmentServer = new libavsave(true);

                // Events anmelden
                _SegmentServer.ProgressUpdate += new EventHandler(ProgressChange);
                _SegmentServer.NewVideoBitmap += new EventHandler(NewBitmap);

                try
                {
                    _SegmentServer.GetContentNabletSegmentFrames(_filename, _idString, _ID, _Position, _duration, _NableFrameLength, _NabletMotionVector, _NabletSensitivity, 0, 0);
                }
                catch (Exception)
                {
                }

                // Events abmelden
                _SegmentServer.NewVideoBitmap -= new EventHandler(NewBitmap);
                _SegmentServer.ProgressUpdate -= new EventHandler(ProgressChange);
            }
            catch
            { }
        }


        /// <summary>
        /// Forwards each new-frame event to the pipe service. It passes the sender itself as data,
        /// with false and progress 0. ProgressChange makes the same call with true, no handler and
        /// a percentage. The sender must be a libaveventhandler, or the cast throws. Any failure is
        /// swallowed, so without a listener that frame is lost.
        /// </summary>
        private void NewBitmap(object sender, EventArgs e)
        {
            try
            {
                string _Address = "net.pipe://localhost/FVRSEGMENT/NetNamedPipeBindingHostSegmenter";
                var _myNetNamedPipeBinding = new System.ServiceModel.NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                // Raised close to Int32.MaxValue so the binding's default size quotas do not
                // reject large messages.
                _myNetNamedPipeBinding.MaxBufferSize = Int32.MaxValue - 1;
                _myNetNamedPipeBinding.MaxReceivedMessageSize = Int32.MaxValue - 1;
                var _myEndpointAddress = new System.ServiceModel.EndpointAddress(_Address);
                var _myChannelFactory = ChannelFactory<IEWFSegmentationService>.CreateChannel(_myNetNamedPipeBinding, _myEndpointAddress);
                // The proxy from CreateChannel also implements IDisposable, so the using block
                // closes the channel after the single call.
                using (_myChannelFactory as IDisposable)
                {

                    try
                    {
                        _myChannelFactory.LibavewfsaveData(_ID, _Position, T3P, false, (libaveventhandler)sender, 0);

                      

                    }
                    catch
                    {
                      
                        return;
                    }

                }
            }
            catch 
            {
          
                
            }
        }

        /// <summary>
        /// Forwards progress only when it has risen and is at most 100. Example: last 10, new 12
        /// sends 12 and stores it; a repeated 12 is skipped. A failed call returns before
        /// _LastProgress is updated, so the next event with that value tries again. Values above
        /// 100 are not sent but still become the last value, which blocks all later lower values.
        /// </summary>
        private void ProgressChange(object sender, EventArgs e)
        {
            libaveventhandler _handler = (sender as libaveventhandler);
            int _Progress = _handler.Progress;
            if ((_LastProgress < _Progress) )
            {

                if (_Progress < 101)
                {
                    try
                    {

                      

                        // Same endpoint and binding settings as NewBitmap; a new channel is built
                        // for each progress step.
                        string _Address = "net.pipe://localhost/FVRSEGMENT/NetNamedPipeBindingHostSegmenter";
                        var _myNetNamedPipeBinding = new System.ServiceModel.NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                        _myNetNamedPipeBinding.MaxBufferSize = Int32.MaxValue - 1;
                        _myNetNamedPipeBinding.MaxReceivedMessageSize = Int32.MaxValue - 1;
                        var _myEndpointAddress = new System.ServiceModel.EndpointAddress(_Address);
                        var _myChannelFactory = ChannelFactory<IEWFSegmentationService>.CreateChannel(_myNetNamedPipeBinding, _myEndpointAddress);
                        using (_myChannelFactory as IDisposable)
                        {

                            try
                            {
                                _myChannelFactory.LibavewfsaveData(_ID, _Position, T3P, true, null, _Progress);

                            }
                            catch (Exception Ex1)
                            {
                              Console.WriteLine( "1: "+Ex1.Message.ToString());

                                return;
                            }

                        }

                    }
                    catch (Exception Ex2)
                    {
                        Console.WriteLine("2: " + Ex2.Message.ToString());

                    }
                }
            }

            // Reached after a successful send, after an error caught by the outer handler, or when
            // nothing was sent.
            _LastProgress = _Progress;
        }


    }
}
