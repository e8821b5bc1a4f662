/*
 * Library item for a remote file that can only be downloaded: its icon is picked from the file
 * extension, and CanDownload is the only flag it turns on.
 */
namespace TalvaTec {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Windows.Media.Imaging;

	public class LibraryEntryDownload : LibraryEntry {
		private static BitmapImage s_imageD64;
		private static BitmapImage s_imageG64;
		private static BitmapImage s_imageT64;
		private static BitmapImage s_imagePRG;
		private static BitmapImage s_imageZIP;
		private static BitmapImage s_imageTemplate3D;
		private string m_extension;

		static LibraryEntryDownload() {
			// Loads the shared icons once per type; if one load throws, the exception is swallowed
			// and the fields after it stay null, so Image returns null for those extensions.
			try {
				s_imageD64 = new BitmapImage(new Uri("pack://application:,,,/Resources/FloppyD25.png", UriKind.Absolute));
				s_imageG64 = new BitmapImage(new Uri("pack://application:,,,/Resources/FloppyG25.png", UriKind.Absolute));
				s_imageT64 = new BitmapImage(new Uri("pack://application:,,,/Resources/Tape25.png", UriKind.Absolute));
				s_imagePRG = new BitmapImage(new Uri("pack://application:,,,/Resources/Memory25.png", UriKind.Absolute));
				s_imageZIP = new BitmapImage(new Uri("pack://application:,,,/Resources/zip25.png", UriKind.Absolute));
				s_imageTemplate3D = new BitmapImage(new Uri("pack://application:,,,/Resources/Preset3D25.png", UriKind.Absolute));
			} catch (Exception) {
			}
		}

		public LibraryEntryDownload(IEnumerable<String> relativePath, Uri fullPath, string name, string description)
			: base(relativePath, fullPath, name, description) {

			m_extension = Path.GetExtension(fullPath.AbsolutePath);
		}

		public override System.Windows.Media.ImageSource Image {
			get {
				if (m_extension == null) {
					return null;
				}

				// Matching ignores case, so .D64 and .d64 pick the same icon; extensions not
				// listed here, such as .crt, end at null.
				if (m_extension.Equals(".prg", StringComparison.OrdinalIgnoreCase)) {
					return s_imagePRG;
				}
				if (m_extension.Equals(".g64", StringComparison.OrdinalIgnoreCase)) {
					return s_imageG64;
				}
				if (m_extension.Equals(".d64", StringComparison.OrdinalIgnoreCase)) {
					return s_imageD64;
				}
				if (m_extension.Equals(".t64", StringComparison.OrdinalIgnoreCase)) {
					return s_imageT64;
				}
				if (m_extension.Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
					return s_imageZIP;
				}
				if (m_extension.Equals(".y3d", StringComparison.OrdinalIgnoreCase)) {
					return s_imageTemplate3D;
				}

				return null;
			}
		}

		public override bool CanDownload => true;
		/// <summary>
		/// Repeats the base false values, so a download entry never offers loading or unzipping
		/// even for .prg or .zip files.
		/// </summary>
		public override bool CanLoadMemory => false;
		public override bool CanLoadDrive => false;
		public override bool CanLoadState => false;
		public override bool CanUnzip => false;
	}

}
