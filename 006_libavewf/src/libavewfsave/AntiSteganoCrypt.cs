using System;
using System.Collections.Generic;
using System.IO;

namespace libavewfsave
{
	/// <summary>
	/// The check behind libavsave.CheckAntiSteganoCrypt, through Module1: looks for an
	/// encrypted container hidden inside a video file. Such a container (TrueCrypt/VeraCrypt style)
	/// is random-looking data in whole 512-byte sectors that the video's own index never points at:
	/// data appended after the end of the container (RIFF/AVI, ISO media MP4/MOV), or the unreferenced
	/// head of an MP4/MOV media data box. Found: "offset\r\nlength" of that data in bytes; else "".
	/// </summary>
	internal static class AntiSteganoCrypt
	{
		/// <summary>Smaller regions cannot hold a container (a TrueCrypt volume needs far more).</summary>
		private const long MinimumSize = 64 * 1024;

		public static string Check(string fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				long offset, length;
				if (!FindUnreferenced(fs, out offset, out length))
					return "";
				if (length < MinimumSize || length % 512 != 0 || !LooksEncrypted(fs, offset, length))
					return "";
				return offset + "\r\n" + length;
			}
		}

		/// <summary>The region the container's own structure does not account for, if any.</summary>
		private static bool FindUnreferenced(FileStream fs, out long offset, out long length)
		{
			offset = 0;
			length = 0;
			byte[] head = new byte[12];
			if (Read(fs, 0, head) < 12)
				return false;
			if (Tag(head, 0) == "RIFF")
			{
				long end = 8 + (long)BitConverter.ToUInt32(head, 4);
				if (end >= fs.Length)
					return false;
				offset = end + (end & 1);
				length = fs.Length - offset;
				return length > 0;
			}
			if (Tag(head, 4) != "ftyp")
				return false;

			// ISO media: walk the top-level boxes; note the media data boxes and what lies past the
			// last whole box.
			List<long[]> mdats = new List<long[]>();
			long moovStart = -1, moovSize = 0, pos = 0;
			byte[] box = new byte[16];
			while (pos + 8 <= fs.Length)
			{
				Read(fs, pos, box);
				long size = BigEndian(box, 0, 4);
				int header = 8;
				if (size == 1)
				{
					size = BigEndian(box, 8, 8);
					header = 16;
				}
				else if (size == 0)
					size = fs.Length - pos;
				if (size < header || pos + size > fs.Length)
					break;
				string type = Tag(box, 4);
				if (type == "mdat")
					mdats.Add(new long[] { pos + header, size - header });
				else if (type == "moov")
				{
					moovStart = pos + header;
					moovSize = size - header;
				}
				pos += size;
			}
			if (pos < fs.Length)
			{
				offset = pos;
				length = fs.Length - pos;
				return true;
			}
			if (moovStart < 0 || mdats.Count == 0)
				return false;

			// The head of each media data box up to the first chunk the sample tables point into.
			byte[] moov = new byte[moovSize];
			Read(fs, moovStart, moov);
			List<long> chunks = new List<long>();
			CollectChunkOffsets(moov, 0, moov.Length, chunks);
			foreach (long[] mdat in mdats)
			{
				long first = long.MaxValue;
				foreach (long c in chunks)
					if (c >= mdat[0] && c < mdat[0] + mdat[1] && c < first)
						first = c;
				long unreferenced = first == long.MaxValue ? mdat[1] : first - mdat[0];
				if (unreferenced > length)
				{
					offset = mdat[0];
					length = unreferenced;
				}
			}
			return length > 0;
		}

		/// <summary>Chunk offsets of every stco/co64 box under moov.</summary>
		private static void CollectChunkOffsets(byte[] data, int start, int end, List<long> chunks)
		{
			int pos = start;
			while (pos + 8 <= end)
			{
				long size = BigEndian(data, pos, 4);
				string type = Tag(data, pos + 4);
				if (size < 8 || pos + size > end)
					return;
				int body = pos + 8;
				if (type == "trak" || type == "mdia" || type == "minf" || type == "stbl")
					CollectChunkOffsets(data, body, (int)(pos + size), chunks);
				else if ((type == "stco" || type == "co64") && body + 8 <= pos + size)
				{
					long count = BigEndian(data, body + 4, 4);
					int width = type == "stco" ? 4 : 8;
					for (long i = 0; i < count && body + 8 + (i + 1) * width <= pos + size; i++)
						chunks.Add(BigEndian(data, (int)(body + 8 + i * width), width));
				}
				pos += (int)size;
			}
		}

		/// <summary>
		/// Encrypted data looks random: close to 8 bits of entropy per byte over a sample of it.
		/// </summary>
		private static bool LooksEncrypted(FileStream fs, long offset, long length)
		{
			byte[] sample = new byte[(int)Math.Min(length, 1024 * 1024)];
			int n = Read(fs, offset, sample);
			long[] counts = new long[256];
			for (int i = 0; i < n; i++)
				counts[sample[i]]++;
			double entropy = 0;
			foreach (long c in counts)
			{
				if (c == 0)
					continue;
				double p = (double)c / n;
				entropy -= p * Math.Log(p, 2);
			}
			return entropy > 7.9;
		}

		private static int Read(FileStream fs, long offset, byte[] buffer)
		{
			fs.Position = offset;
			int read = 0;
			while (read < buffer.Length)
			{
				int n = fs.Read(buffer, read, buffer.Length - read);
				if (n <= 0)
					break;
				read += n;
			}
			return read;
		}

		private static string Tag(byte[] b, int at)
		{
			return System.Text.Encoding.ASCII.GetString(b, at, 4);
		}

		private static long BigEndian(byte[] b, int at, int count)
		{
			long v = 0;
			for (int i = 0; i < count; i++)
				v = (v << 8) | b[at + i];
			return v;
		}
	}
}
