// Stand-in for the FFmpeg libraries (libavformat/libavcodec/libswscale) linked into libavewf's
// native half: hands on to Debian's ffprobe and ffmpeg programs, so durations, metadata, frames
// and scene cuts come from the real input file. Also compiled into opencvewf.dll, whose native
// half (OpenCV's VideoCapture) decoded through FFmpeg too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

internal static class FFmpeg
{
	/// <summary>What ffprobe tells of a file and its first video stream.</summary>
	public class MediaInfo
	{
		public double Duration = -1;
		public double StartTime;
		public double Fps;
		public int Width;
		public int Height;
		public int FramesCount;
		public Dictionary<string, string> Tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>One decoded frame: BGR24 pixels and its time from the start of the file.</summary>
	public class Frame
	{
		public byte[] Pixels;
		public int Width;
		public int Height;
		public double Position;
	}

	private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	private static readonly Regex PtsTime = new Regex(@"pts_time:\s*(-?[0-9.]+)");

	public static bool Available()
	{
		try
		{
			byte[] output;
			string error;
			return Run("ffmpeg", "-hide_banner -version", out output, out error) == 0;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>Null when the file cannot be opened or holds no video stream.</summary>
	public static MediaInfo Probe(string fileName)
	{
		if (!File.Exists(fileName))
			return null;
		byte[] output;
		string error;
		if (Run("ffprobe", "-v error -select_streams v:0 -show_entries stream=width,height,avg_frame_rate,r_frame_rate,nb_frames,duration:format=duration,start_time:format_tags -of flat " + Quote(fileName), out output, out error) != 0)
			return null;
		MediaInfo info = new MediaInfo();
		double streamDuration = -1;
		double rFrameRate = 0;
		bool hasVideo = false;
		foreach (string line in Encoding.UTF8.GetString(output).Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq < 0)
				continue;
			string key = line.Substring(0, eq);
			string value = Unquote(line.Substring(eq + 1).Trim());
			if (key.StartsWith("format.tags."))
				info.Tags[key.Substring("format.tags.".Length)] = value;
			else if (key == "format.duration")
				info.Duration = Number(value, -1);
			else if (key == "format.start_time")
				info.StartTime = Number(value, 0);
			else if (key == "streams.stream.0.width")
			{
				info.Width = (int)Number(value, 0);
				hasVideo = true;
			}
			else if (key == "streams.stream.0.height")
				info.Height = (int)Number(value, 0);
			else if (key == "streams.stream.0.avg_frame_rate")
				info.Fps = Rate(value);
			else if (key == "streams.stream.0.r_frame_rate")
				rFrameRate = Rate(value);
			else if (key == "streams.stream.0.nb_frames")
				info.FramesCount = (int)Number(value, 0);
			else if (key == "streams.stream.0.duration")
				streamDuration = Number(value, -1);
		}
		if (!hasVideo)
			return null;
		if (info.Fps <= 0)
			info.Fps = rFrameRate;
		if (info.Duration <= 0)
			info.Duration = streamDuration;
		if (info.FramesCount <= 0 && info.Duration > 0 && info.Fps > 0)
			info.FramesCount = (int)Math.Round(info.Duration * info.Fps);
		return info;
	}

	/// <summary>
	/// The first frame at or after the time given (seconds from the start). With noSeek the file is
	/// decoded from its start instead of seeking. Null when no frame lies there.
	/// </summary>
	public static Frame FrameAt(string fileName, MediaInfo info, double seconds, bool noSeek)
	{
		string t = seconds.ToString("0.######", Inv);
		string args = noSeek
			? "-nostdin -hide_banner -nostats -i " + Quote(fileName) + " -an -sn -vf \"select='gte(t," + t + ")',showinfo\" -frames:v 1 -f rawvideo -pix_fmt bgr24 -"
			: "-nostdin -hide_banner -nostats -copyts -ss " + t + " -i " + Quote(fileName) + " -an -sn -vf showinfo -frames:v 1 -f rawvideo -pix_fmt bgr24 -";
		byte[] output;
		string error;
		Run("ffmpeg", args, out output, out error);
		int size = info.Width * info.Height * 3;
		if (size == 0 || output.Length < size)
			return null;
		Frame frame = new Frame();
		frame.Width = info.Width;
		frame.Height = info.Height;
		frame.Pixels = new byte[size];
		Array.Copy(output, frame.Pixels, size);
		frame.Position = seconds;
		Match m = PtsTime.Match(error);
		if (m.Success)
			frame.Position = Number(m.Groups[1].Value, seconds) - (noSeek ? 0 : info.StartTime);
		if (frame.Position < 0)
			frame.Position = 0;
		return frame;
	}

	/// <summary>
	/// Times (seconds from the start) of the frames whose scene-change score, 0 to 1, exceeds the
	/// threshold.
	/// </summary>
	public static List<double> SceneCuts(string fileName, double threshold)
	{
		byte[] output;
		string error;
		string args = "-nostdin -hide_banner -nostats -i " + Quote(fileName) + " -an -sn -vf \"select='gt(scene," + threshold.ToString("0.####", Inv) + ")',showinfo\" -f null -";
		if (Run("ffmpeg", args, out output, out error) != 0)
			throw new IOException("ffmpeg could not read " + fileName);
		List<double> cuts = new List<double>();
		foreach (Match m in PtsTime.Matches(error))
			cuts.Add(Number(m.Groups[1].Value, 0));
		return cuts;
	}

	/// <summary>
	/// Starts ffmpeg decoding the video from the time given, as BGR24 frames of the video's size on
	/// its standard output.
	/// </summary>
	public static Process StartDecoder(string fileName, double seconds)
	{
		ProcessStartInfo psi = new ProcessStartInfo("ffmpeg", "-nostdin -v error -ss " + seconds.ToString("0.######", Inv) + " -i " + Quote(fileName) + " -an -sn -f rawvideo -pix_fmt bgr24 -");
		psi.UseShellExecute = false;
		psi.RedirectStandardOutput = true;
		psi.RedirectStandardError = true;
		psi.CreateNoWindow = true;
		Process process = Process.Start(psi);
		process.ErrorDataReceived += (s, e) => { };
		process.BeginErrorReadLine();
		return process;
	}

	public static int Run(string program, string arguments, out byte[] output, out string error)
	{
		ProcessStartInfo psi = new ProcessStartInfo(program, arguments);
		psi.UseShellExecute = false;
		psi.RedirectStandardOutput = true;
		psi.RedirectStandardError = true;
		psi.CreateNoWindow = true;
		using (Process process = Process.Start(psi))
		{
			string errorText = null;
			Thread errorReader = new Thread(() => { errorText = process.StandardError.ReadToEnd(); });
			errorReader.IsBackground = true;
			errorReader.Start();
			MemoryStream ms = new MemoryStream();
			process.StandardOutput.BaseStream.CopyTo(ms);
			process.WaitForExit();
			errorReader.Join();
			output = ms.ToArray();
			error = errorText ?? "";
			return process.ExitCode;
		}
	}

	/// <summary>Quotes one argument the way the Windows command line (and Mono) splits it.</summary>
	public static string Quote(string arg)
	{
		StringBuilder sb = new StringBuilder("\"");
		int backslashes = 0;
		foreach (char c in arg)
		{
			if (c == '\\')
			{
				backslashes++;
				continue;
			}
			if (c == '"')
				sb.Append('\\', backslashes * 2 + 1);
			else
				sb.Append('\\', backslashes);
			backslashes = 0;
			sb.Append(c);
		}
		sb.Append('\\', backslashes * 2);
		sb.Append('"');
		return sb.ToString();
	}

	private static string Unquote(string value)
	{
		if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i < value.Length - 1; i++)
			{
				char c = value[i];
				if (c == '\\' && i + 1 < value.Length - 1)
				{
					c = value[++i];
					if (c == 'n')
						c = '\n';
					else if (c == 'r')
						c = '\r';
					else if (c == 't')
						c = '\t';
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
		return value;
	}

	private static double Number(string value, double fallback)
	{
		double d;
		return double.TryParse(value, NumberStyles.Float, Inv, out d) ? d : fallback;
	}

	private static double Rate(string value)
	{
		string[] parts = value.Split('/');
		double num = Number(parts[0], 0);
		double den = parts.Length > 1 ? Number(parts[1], 0) : 1;
		return den > 0 ? num / den : 0;
	}
}
