using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace PluginDescriptionModule
{
    /// <summary>
    /// What a plug-in sends back with each snapshot: which plug-in made the frame and with which
    /// settings. The plug-in stores Serialize(...) in the snapshot's plugindescription column; the
    /// main program keeps it as the frame's Comment and shows it through PluginDescriptionLongString.
    /// </summary>
    public class PluginDetails
    {
        public enum PluginType
        {
            FAPlugin
        }

        public PluginType _PluginTypeEnumerator;

        public FrameaveragingPlugin _FrameaveragingPlugin;

        /// <summary>
        /// The details as XML text, the form carried in the snapshot table and the case file.
        /// </summary>
        public static string Serialize(PluginDetails _PluginDetails)
        {
            XmlSerializer _XmlSerializer = new XmlSerializer(typeof(PluginDetails));
            using (StringWriter _StringWriter = new StringWriter())
            {
                _XmlSerializer.Serialize(_StringWriter, _PluginDetails);
                return _StringWriter.ToString();
            }
        }

        /// <summary>
        /// The readable text of a serialised description, one setting a line, for the report's
        /// plug-in log and the frame window.
        /// </summary>
        public static string PluginDescriptionLongString(string _PluginDescription)
        {
            PluginDetails _PluginDetails;
            XmlSerializer _XmlSerializer = new XmlSerializer(typeof(PluginDetails));
            using (StringReader _StringReader = new StringReader(_PluginDescription))
            {
                _PluginDetails = (PluginDetails)_XmlSerializer.Deserialize(_StringReader);
            }
            StringBuilder _Text = new StringBuilder();

            switch (_PluginDetails._PluginTypeEnumerator)
            {
                case PluginType.FAPlugin:
                    FrameaveragingPlugin fa = _PluginDetails._FrameaveragingPlugin;
                    _Text.Append("Plug-in: frame averaging");
                    if (fa == null)
                        break;
                    _Text.Append("\r\n");
                    if (fa.isAveraged == 1)
                        _Text.AppendFormat("Averaged frames: {0}\r\n", fa.AveragedFrames);
                    else
                        _Text.Append("Averaged frames: none (single frame)\r\n");
                    // Gamma travels as hundredths, the way the plug-in keeps it; the window shows it divided by 100.
                    _Text.AppendFormat(CultureInfo.InvariantCulture, "Brightness: {0}, Contrast: {1}, Gamma: {2:0.00}, Rotation: {3}\r\n", fa.Brightness, fa.Contrast, fa.Gamma / 100.0, fa.Rotation);
                    if (fa.w > 0 && fa.h > 0)
                        _Text.AppendFormat("Crop: x {0}, y {1}, width {2}, height {3}\r\n", fa.x, fa.y, fa.w, fa.h);
                    else
                        _Text.Append("Crop: none (full frame)\r\n");
                    if (fa.isCLAHEActive == 1)
                        _Text.AppendFormat(CultureInfo.InvariantCulture, "CLAHE: on, density {0}, size {1}", fa.CLAHEDens, fa.CLAHESize);
                    else
                        _Text.Append("CLAHE: off");
                    break;
            }
            return _Text.ToString();
        }
    }
}
