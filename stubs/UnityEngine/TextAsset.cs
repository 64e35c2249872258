// Stand-in for UnityEngine.TextAsset: a file from the repo's Resources folder, as text or bytes.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] content;

		public TextAsset()
			: this(new byte[0])
		{
		}

		internal TextAsset(byte[] content)
		{
			this.content = content;
		}

		public string text
		{
			get
			{
				string decoded = Encoding.UTF8.GetString(content);
				return decoded.Length > 0 && decoded[0] == '\uFEFF' ? decoded.Substring(1) : decoded;
			}
		}

		public byte[] bytes
		{
			get { return content; }
		}
	}
}
