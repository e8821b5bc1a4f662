/*
 * Library item for a local file whose icon and load actions are all decided by its extension. The
 * extension is read once in the constructor, the static icons are shared by every instance, and
 * each Can flag compares the extension case-insensitively. A caller asks Image for display and the
 * flags for which action applies.
 */
namespace TalvaTec {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Windows.Media.Imaging;

	public class LibraryEntryFile : LibraryEntry {
		private static BitmapImage s_imageD64;
		private static BitmapImage s_imageG64;
		private static BitmapImage s_imageT64;
		private static BitmapImage s_imagePRG;
		private static BitmapImage s_imageCRT;
		private static BitmapImage s_imageZIP;
		private static BitmapImage s_imageState;
		private static BitmapImage s_imageTemplate3D;
		private string m_extension;

		static LibraryEntryFile() {
			// Icons load once for the type; a failed load is swallowed and leaves that icon and
			// those after it null, which Image then returns.
			try {
				s_imageD64 = new BitmapImage(new Uri("pack://application:,,,/Resources/FloppyD25.png", UriKind.Absolute));
				s_imageG64 = new BitmapImage(new Uri("pack://application:,,,/Resources/FloppyG25.png", UriKind.Absolute));
				s_imageT64 = new BitmapImage(new Uri("pack://application:,,,/Resources/Tape25.png", UriKind.Absolute));
				s_imagePRG = new BitmapImage(new Uri("pack://application:,,,/Resources/Memory25.png", UriKind.Absolute));
				s_imageCRT = new BitmapImage(new Uri("pack://application:,,,/Resources/Cartridge25.png", UriKind.Absolute));
				s_imageZIP = new BitmapImage(new Uri("pack://application:,,,/Resources/zip25.png", UriKind.Absolute));
				s_imageState = new BitmapImage(new Uri("pack://application:,,,/Resources/State25.png", UriKind.Absolute));
				s_imageTemplate3D = new BitmapImage(new Uri("pack://application:,,,/Resources/Preset3D25.png", UriKind.Absolute));
			} catch (Exception) {
			}
		}

		public LibraryEntryFile(IEnumerable<String> relativePath, Uri fullPath, string name, string description = null) : 
			base(relativePath, fullPath, name, description) {

			// Keeps the dot and original case; a name without an extension gives an empty string,
			// so Image returns null and every Can flag is false.
			m_extension = Path.GetExtension(fullPath.AbsolutePath);
		}

		public override System.Windows.Media.ImageSource Image {
			get {
				if (m_extension == null) {
					return null;
				}

				if (m_extension.Equals(".prg", StringComparison.OrdinalIgnoreCase)) {
					return s_imagePRG;
				}
				if (m_extension.Equals(".crt", StringComparison.OrdinalIgnoreCase)) {
					return s_imageCRT;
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
				if (m_extension.Equals(".yace", StringComparison.OrdinalIgnoreCase)) {
					return s_imageState;
				}
				if (m_extension.Equals(".y3d", StringComparison.OrdinalIgnoreCase)) {
					return s_imageTemplate3D;
				}

				return null;
			}
		}

		/// <summary>
		/// Local files are never downloaded, which is what lets CanUnzip below be true for .zip.
		/// </summary>
		public override bool CanDownload => false;

		/// <summary>
		/// Both raw programs and .t64 tape images count as memory loads, e.g. Game.T64 gives true
		/// here and a tape icon from Image.
		/// </summary>
		public override bool CanLoadMemory => m_extension.Equals(".prg", StringComparison.OrdinalIgnoreCase) || m_extension.Equals(".t64", StringComparison.OrdinalIgnoreCase);

		public override bool CanLoadDrive => m_extension.Equals(".g64", StringComparison.OrdinalIgnoreCase) || m_extension.Equals(".d64", StringComparison.OrdinalIgnoreCase);

		public override bool CanLoadCartridge => m_extension.Equals(".crt", StringComparison.OrdinalIgnoreCase);

		public override bool CanLoadState => m_extension.Equals(".yace", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// CanDownload is virtual; here it is false, so this reduces to the .zip check, but a
		/// subclass that reports itself as downloadable would turn unzipping off.
		/// </summary>
		public override bool CanUnzip => m_extension.Equals(".zip", StringComparison.OrdinalIgnoreCase) && !CanDownload;

		public override bool CanLoadTemplate3D => m_extension.Equals(".y3d", StringComparison.OrdinalIgnoreCase);
	}
}
