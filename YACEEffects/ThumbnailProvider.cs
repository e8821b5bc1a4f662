using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace YACEEffects
{
	public enum WTS_ALPHATYPE
	{
		WTSAT_UNKNOWN = 0,
		WTSAT_RGB = 1,
		WTSAT_ARGB = 2
	}

	// preview of a .yace state file, its longer side scaled to the asked size: the BMP that YACE.saveState stores as "Preview" in the [/State] section
	// (the CLSID is the one MainWindow registers as the .yace thumbnail handler)
	[ComVisible(true), Guid("97B42F3F-DFB6-4D4A-AF91-C2AFDA688417")]
	public class ThumbnailProvider
	{
		private byte[] m_preview;

		public void Initialize(StreamReader reader)
		{
			m_preview = null;
			bool stateSection = false;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.StartsWith("[") && line.EndsWith("]"))
					stateSection = line == "[/State]";
				else if (stateSection && line.StartsWith("Preview="))
					m_preview = Convert.FromBase64String(line.Substring(8));
			}
		}

		public void GetThumbnail(int size, out IntPtr hBitmap, out WTS_ALPHATYPE alphaType)
		{
			if (m_preview == null)
				throw new InvalidOperationException("The state holds no preview image");

			using (Bitmap preview = new Bitmap(new MemoryStream(m_preview)))
			using (Bitmap thumbnail = preview.Width >= preview.Height
				? new Bitmap(preview, size, Math.Max(1, size * preview.Height / preview.Width))
				: new Bitmap(preview, Math.Max(1, size * preview.Width / preview.Height), size))
			{
				hBitmap = thumbnail.GetHbitmap();
			}
			alphaType = WTS_ALPHATYPE.WTSAT_RGB;
		}
	}
}
