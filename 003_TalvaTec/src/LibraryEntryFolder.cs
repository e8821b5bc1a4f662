/*
 * Library item for a folder: it shares one folder icon and, with no description, only enables
 * navigation while every other flag keeps the base false.
 */
namespace TalvaTec {
	using System;
	using System.Collections.Generic;
	using System.Windows.Media.Imaging;

	public class LibraryEntryFolder : LibraryEntry {
		private static BitmapImage s_image;

		static LibraryEntryFolder() {
			try {
				// A failed load is swallowed, leaving the icon null.
				s_image = new BitmapImage(new Uri("pack://application:,,,/Resources/Open25.png", UriKind.Absolute));
			} catch (Exception) {
			}
		}

		public LibraryEntryFolder(IEnumerable<String> relativePath, Uri fullPath, string name) : base(relativePath, fullPath, name, null) {
		}

		public override System.Windows.Media.ImageSource Image {
			get {
				return s_image;
			}
		}

		public override bool CanNavigate => true;
	}
}
