// Stand-in for UnityEngine.WWWForm: form fields encoded as application/x-www-form-urlencoded, or as
// multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Four parallel lists hold one entry per field at the same index, and data and headers are
	/// rebuilt from them on each read; one binary field turns the whole form multipart, under a
	/// single random boundary kept for the form's life.
	/// </summary>
	public sealed class WWWForm
	{
		readonly List<string> fieldNames = new List<string>();

		readonly List<byte[]> fieldData = new List<byte[]>();

		readonly List<string> fileNames = new List<string>();

		readonly List<string> types = new List<string>();

		readonly string boundary = "----" + Guid.NewGuid().ToString("N");

		bool multipart;

		public void AddField(string fieldName, string value)
		{
			AddField(fieldName, value, Encoding.UTF8);
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			fieldNames.Add(fieldName);
			fieldData.Add(e.GetBytes(value ?? string.Empty));
			fileNames.Add(null);
			types.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, null, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			multipart = true;
			fieldNames.Add(fieldName);
			fieldData.Add(contents);
			fileNames.Add(fileName ?? fieldName + ".dat");
			types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				result["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream stream = new MemoryStream();
				for (int i = 0; i < fieldNames.Count; i++)
				{
					if (multipart)
					{
						string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldNames[i] + "\"" + (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : string.Empty) + "\r\nContent-Type: " + types[i] + "\r\n\r\n";
						Write(stream, Encoding.UTF8.GetBytes(head));
						Write(stream, fieldData[i]);
						Write(stream, Encoding.UTF8.GetBytes("\r\n"));
					}
					else
					{
						string pair = (i > 0 ? "&" : string.Empty) + Uri.EscapeDataString(fieldNames[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(fieldData[i]));
						Write(stream, Encoding.UTF8.GetBytes(pair));
					}
				}
				if (multipart)
				{
					Write(stream, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
				}
				return stream.ToArray();
			}
		}

		static void Write(MemoryStream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
