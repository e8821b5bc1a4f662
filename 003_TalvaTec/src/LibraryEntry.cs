/*
 * Base item for a library listing: holds a name, an optional description, the full Uri and a copy
 * of the relative path segments. Its capability flags all default to false and its icon defaults
 * to null, so subclasses opt in by overriding them.
 */
namespace TalvaTec {
	using System;
	using System.Collections.Generic;
	using System.Windows.Media;

	public class LibraryEntry : NamedDependencyObject {
		protected string m_description;
		protected Uri m_fullPath;
		/// <summary>
		/// Filled once in the constructor; a null relativePath leaves it empty.
		/// </summary>
		protected List<string> m_relativePath = new List<string>();

		public LibraryEntry(IEnumerable<String> relativePath, Uri fullPath, string name, string description = null) : base(name) {
			m_description = description;
			m_fullPath = fullPath;

			if (relativePath != null) {
				m_relativePath.AddRange(relativePath);
			}
		}

		public string AbsolutePath => m_fullPath.AbsoluteUri;
		public string LocalPath => m_fullPath.LocalPath;
		public IEnumerable<string> RelativePath => m_relativePath;
		public Uri Uri { get => m_fullPath; }
		public string Description => m_description;

		public virtual ImageSource Image { get => null; }

		public virtual bool CanNavigate => false;
		public virtual bool CanDownload => false;
		public virtual bool CanLoadMemory => false;
		public virtual bool CanLoadDrive => false;
		public virtual bool CanLoadCartridge => false;
		public virtual bool CanLoadState => false;
		public virtual bool CanLoadTemplate3D => false;
		public virtual bool CanUnzip => false;
	}
}
