/*
 * Runs a file browser whose roots are a library folder, a gdb source, every ready drive and a
 * fixed list of FTP servers, and lists the folder under the selected root into
 * CurrentLibraryEntries. Each listing runs on a worker task that reads a copy of m_relativePath
 * and posts every entry to the dispatcher, so a new listing first stops the previous one through
 * StopBuildTask. Non-empty search text restarts the listing after a short delay and walks all
 * subfolders, keeping only names that contain the text. The load commands load nothing themselves:
 * they raise OnLoad with a load type, an unescaped local path and a device number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using YACEEffects;
using TalvaTec.Properties;
using Microsoft.Win32;

namespace TalvaTec
{
	public class FileSelectManager: NotifyDependencyObject, IDisposable
	{
		/// <summary>
		/// Frees the GDI bitmap handle that the thumbnail provider returns, once UpdatePreviewImage
		/// has copied it into a BitmapSource.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// A change to SelectedRoot or CurrentRootPath reaches OnPropertyChanged, which resets
		/// navigation or rebuilds the listing. CurrentRootPath defaults to null, so assigning null
		/// in the constructor changes nothing and starts no listing.
		/// </summary>
		public static readonly DependencyProperty SelectedRootProperty = DependencyProperty.Register("SelectedRoot", typeof(LibraryEntry), typeof(FileSelectManager), new PropertyMetadata(null));
		public static readonly DependencyProperty CurrentRelativePathInfoProperty = DependencyProperty.Register("CurrentRelativePathInfo", typeof(string), typeof(FileSelectManager), new PropertyMetadata(""));
		public static readonly DependencyProperty CurrentRelativePathProperty = DependencyProperty.Register("CurrentRelativePath", typeof(string), typeof(FileSelectManager), new PropertyMetadata(""));
		public static readonly DependencyProperty CurrentActionInfoProperty = DependencyProperty.Register("CurrentActionInfo", typeof(string), typeof(FileSelectManager), new PropertyMetadata(""));
		public static readonly DependencyProperty StatePreviewProperty = DependencyProperty.Register("StatePreview", typeof(BitmapSource), typeof(FileSelectManager), new PropertyMetadata(null));
		public static readonly DependencyProperty CurrentRootPathProperty = DependencyProperty.Register("CurrentRootPath", typeof(string), typeof(FileSelectManager), new PropertyMetadata(null));

		/// <summary>
		/// Tells the OnLoad handler how to use the path; each value is raised by the matching load
		/// command.
		/// </summary>
		public enum LoadType
		{
			State, Memory, Drive, Tempate3D, Cartridge
		}
		/// <summary>
		/// deviceNumber is non-zero only for Drive loads, where ExecuteLoadDisc passes 8 or the
		/// command parameter.
		/// </summary>
		public delegate void OnLoadEvent(LoadType loadType, string fileAndPath, int deviceNumber);

		#region Private Members
		/// <summary>
		/// Extensions are matched by substring: ".D64" is found case-insensitively and kept, while
		/// ".exe" gives -1 and the file is left out of the listing.
		/// </summary>
		const string FileFilter = ".yace.d64.g64.t64.zip.prg.jpg.bmp.png.jpeg.avi.txt.log.pdf.y3d.crt";
		/// <summary>
		/// True while SearchText is non-empty. It is set only through SetSearchText, and the worker
		/// reads it to choose between a flat listing and a recursive search.
		/// </summary>
		bool m_searchMode = false;
		LibraryEntry m_selectedEntry = null;
		Task m_buildTask = null;
		/// <summary>
		/// True from the start of UpdateLibraryEntries until the worker method returns. Together
		/// with pending downloads it enables the Stop command.
		/// </summary>
		bool m_building;
		Window m_window;
		ObservableCollection<LibraryEntry> m_rootCollection = new ObservableCollection<LibraryEntry>();
		string m_searchText = "";
		ThumbnailProvider m_thumbnailProvider = new ThumbnailProvider();
		/// <summary>
		/// Downloads still running. They all share m_cancelDownloads, which is created when the
		/// list is empty and disposed by the continuation that removes the last task.
		/// </summary>
		List<Task> m_downloadTasks = new List<Task>();
		CancellationTokenSource m_cancelDownloads = new CancellationTokenSource();
		/// <summary>
		/// Token of the current listing. Workers read this field directly, so StopBuildTask waits
		/// for the task before it disposes and clears the source.
		/// </summary>
		CancellationTokenSource m_cancelBuild = new CancellationTokenSource();
		/// <summary>
		/// Folder names below the selected root, outermost first. An empty list means the root
		/// itself, which disables the Parent command.
		/// </summary>
		List<string> m_relativePath = new List<string>();
		#endregion

		#region Lifecycle
		public FileSelectManager(Window window, string discImagePath)
		{
			m_window = window;

			// Every command is built before any listing starts, because UpdateLibraryEntries calls
			// UpdateCommands, which touches all of them.
			CommandParent = new GUICommand(Properties.Resources.Parent, Properties.Resources.ParentTooltip);
			CommandParent.OnExecute += ExecuteParent;
			CommandParent.OnCanExecute += CanExecuteParent;

			CommandUnzip = new GUICommand(Properties.Resources.Unzip, Properties.Resources.UnzipTooltip);
			CommandUnzip.OnExecute += ExecuteUnzip;
			CommandUnzip.OnCanExecute += CanExecuteUnzip;

			CommandDownload = new GUICommand(Properties.Resources.Download, Properties.Resources.DownloadTooltip);
			CommandDownload.OnExecute += ExecuteDownload;
			CommandDownload.OnCanExecute += CanExecuteDownload;

			CommandNavigate = new GUICommand(Properties.Resources.OpenFolder, Properties.Resources.OpenFolderTooltip);
			CommandNavigate.OnExecute += ExecuteNavigate;
			CommandNavigate.OnCanExecute += CanExecuteNavigate;

			CommandLoadState = new GUICommand(Properties.Resources.LoadState, Properties.Resources.LoadStateTooltip);
			CommandLoadState.OnExecute += ExecuteLoadState;
			CommandLoadState.OnCanExecute += CanExecuteLoadState;

			CommandLoadMemory = new GUICommand(Properties.Resources.LoadMemory, Properties.Resources.LoadMemoryTooltip);
			CommandLoadMemory.OnExecute += ExecuteLoadMemory;
			CommandLoadMemory.OnCanExecute += CanExecuteLoadMemory;

			CommandLoadDisc = new GUICommand(Properties.Resources.LoadDrive, Properties.Resources.LoadDriveTooltip);
			CommandLoadDisc.OnExecute += ExecuteLoadDisc;
			CommandLoadDisc.OnCanExecute += CanExecuteLoadDisc;

			CommandLoadTemplate = new GUICommand(Properties.Resources.LoadPreset3D, Properties.Resources.LoadPreset3DTooltip);
			CommandLoadTemplate.OnExecute += ExecuteLoadTemplate;
			CommandLoadTemplate.OnCanExecute += CanExecuteLoadTemplate;

			CommandLoadCartridge = new GUICommand(Properties.Resources.LoadCartridge, Properties.Resources.LoadCartridgeTooltip);
			CommandLoadCartridge.OnExecute += ExecuteLoadCartridge;
			CommandLoadCartridge.OnCanExecute += CanExecuteLoadCartridge;

			CommandStop = new GUICommand(Properties.Resources.Stop, Properties.Resources.Stop);
			CommandStop.OnExecute += ExecuteStop;
			CommandStop.OnCanExecute += CanExecuteStop;

			// Must exist before CurrentRootPath is set below, since that change runs
			// UpdateLibraryEntries, which queues CurrentLibraryEntries.Clear.
			CurrentLibraryEntries = new ObservableCollection<LibraryEntry>();

			// A null path leaves the property at its null default, so no listing starts and no
			// roots are added.
			CurrentRootPath = discImagePath;
			if (discImagePath != null)
			{
				// Root order matters: index 0 is this library folder, which ExecuteDownload uses
				// as the download target and which is selected at the end.
				m_rootCollection.Add(new LibraryEntry(null, new Uri(discImagePath), "Library"));
				// The "gdb" scheme of this root sends its listings to BuildGdbLibrary.
				m_rootCollection.Add(new LibraryEntry(null, new Uri("gdb:\\\\"), "GameBase64"));

				DriveInfo[] allDrives = DriveInfo.GetDrives();
				foreach (DriveInfo drive in allDrives)
				{
					// Drives that are not ready are skipped, and so is a drive whose root or
					// volume label throws. A listed drive reads like "C:\ [Label]".
					if (drive.IsReady)
					{
						string name;
						try
						{
							name = string.Format("{0} [{1}]", drive.RootDirectory.Name, drive.VolumeLabel);
							m_rootCollection.Add(new LibraryEntry(null, new Uri(drive.RootDirectory.Name), name));
						}
						catch (Exception)
						{
						}
					}
				}

				// Each server becomes a root named from its scheme and host, placed after the
				// drives.
				foreach (var ftpServer in s_ftpServer)
				{
					Uri uri = new Uri(ftpServer);
					var name = string.Format("{0} [{1}]", uri.Scheme, uri.Host);
					m_rootCollection.Add(new LibraryEntry(null, uri, name));
				}
				// Selecting the first root runs OnPropertyChanged, which stops the listing started
				// above and points CurrentRootPath at this root's AbsolutePath.
				SelectedRoot = m_rootCollection[0];
			}
		}

		#endregion

		#region Commands
		public LibraryEntry SelectedRoot
		{
			get { return (LibraryEntry)GetValue(SelectedRootProperty); }
			set { SetValue(SelectedRootProperty, value); }
		}

		public ObservableCollection<LibraryEntry> RootCollection { get { return m_rootCollection; } }

		/// <summary>
		/// Setting the text switches search mode and restarts the listing. A search waits 600 or
		/// 700 ms before walking, so each keystroke cancels the pending delay and only the last
		/// text is searched.
		/// </summary>
		public string SearchText
		{
			get { return m_searchText; }
			set
			{
				SetSearchText(value);
				UpdateLibraryEntries();
			}
		}

		/// <summary>
		/// Refreshes every command's state and replaces the preview. The preview is cleared first,
		/// so an entry without one, or whose thumbnail fails, shows none.
		/// </summary>
		public LibraryEntry SelectedEntry
		{
			get { return m_selectedEntry; }
			set
			{
				m_selectedEntry = value;
				UpdateCommands();
				NotifyChange("SelectedEntry");
				StatePreview = null;
				UpdatePreviewImage();
			}
		}

		/// <summary>
		/// Only entries with CanLoadState get a preview: the file is read through a StreamReader by
		/// the thumbnail provider, and the returned HBITMAP is copied into a BitmapSource. A
		/// failure at any step is swallowed and leaves StatePreview null.
		/// </summary>
		void UpdatePreviewImage()
		{
			IntPtr bitmapHandle;
			WTS_ALPHATYPE alphaType;

			try
			{
				if (SelectedEntry != null && SelectedEntry.CanLoadState)
				{
					bitmapHandle = IntPtr.Zero;
					// The reader is opened outside the inner try, so a missing or locked file goes
					// to the outer catch before there is a reader to close.
					StreamReader reader = new StreamReader(SelectedEntry.LocalPath);
					try
					{
						m_thumbnailProvider.Initialize(reader);
						m_thumbnailProvider.GetThumbnail(168, out bitmapHandle, out alphaType);
						StatePreview = Imaging.CreateBitmapSourceFromHBitmap(bitmapHandle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
					}
					catch (Exception)
					{
					}
					finally
					{
						// The HBITMAP is a GDI handle that CreateBitmapSourceFromHBitmap copies
						// from. It is freed here even when the conversion throws, and the reader
						// is closed in the same block.
						if (bitmapHandle != IntPtr.Zero)
						{
							DeleteObject(bitmapHandle);
						}
						reader.Close();
					}
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Re-queries the can-execute state of all ten commands. Worker threads reach it through
		/// UpdateCommandsAsync, which queues it on the window's dispatcher.
		/// </summary>
		void UpdateCommands()
		{
			CommandParent.UpdateCommand();
			CommandUnzip.UpdateCommand();
			CommandDownload.UpdateCommand();
			CommandNavigate.UpdateCommand();
			CommandLoadState.UpdateCommand();
			CommandLoadMemory.UpdateCommand();
			CommandLoadDisc.UpdateCommand();
			CommandStop.UpdateCommand();
			CommandLoadTemplate.UpdateCommand();
			CommandLoadCartridge.UpdateCommand();
		}

		#region GoToParent
		public GUICommand CommandParent
		{
			get;
			private set;
		}

		void CanExecuteParent(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			// At the root there is no folder to go up to.
			if (m_relativePath.Count == 0)
			{
				e.SetCannnotExecute(Properties.Resources.NoParent);
				return;
			}
		}

		/// <summary>
		/// Search results span the current folder's subtree, so leaving a search only clears the
		/// text and relists the folder where the search started. Otherwise the last folder name is
		/// dropped, so ["Games","A"] becomes ["Games"].
		/// </summary>
		void ExecuteParent(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			StopBuildTask();

			if (!m_searchMode)
			{
				m_relativePath.RemoveAt(m_relativePath.Count - 1);
			}

			SetSearchText("");
			UpdateLibraryEntries();
		}

		/// <summary>
		/// Updates the text and the mode without relisting; callers follow it with
		/// UpdateLibraryEntries when the listing must change.
		/// </summary>
		void SetSearchText(string searchText)
		{
			m_searchText = searchText;
			m_searchMode = !string.IsNullOrEmpty(searchText);
			NotifyChange("SearchText");
			CommandStop.UpdateCommand();
		}
		#endregion

		#region Stop Task

		public GUICommand CommandStop
		{
			get;
			private set;
		}

		/// <summary>
		/// Stop is available while a listing runs or while any download is pending.
		/// </summary>
		void CanExecuteStop(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if (!m_building && m_downloadTasks.Count == 0)
			{
				e.SetCannnotExecute(Properties.Resources.NoSearch);
				return;
			}
		}

		void ExecuteStop(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			// Read before stopping, since the worker clears m_building when its build method
			// returns.
			bool building = m_building;
			StopDownloadTasks();
			StopBuildTask();

			// A stopped search drops the search text and relists the plain folder below.
			if (m_searchMode)
			{
				SetSearchText("");				
			}
			else if (building)
			{
				// a stopped listing stays as far as it got
				m_building = false;
				// Reset here because a task cancelled before its body started never reaches the
				// line that clears m_building.
				UpdateCommands();
				// Clears the status line. The call is queued, so it lands after any status text
				// the stopped worker already posted.
				UpdateActionTextSync("", "");
				return;
			}
			// Reached when only downloads were stopped or a search was cleared; relists the
			// current folder.
			UpdateLibraryEntries();
		}
		#endregion


		#region CommandNavigate
		public GUICommand CommandNavigate
		{
			get;
			private set;
		}

		/// <summary>
		/// Navigation needs a selected entry whose CanNavigate is set. Both failures record the
		/// same reason.
		/// </summary>
		void CanExecuteNavigate(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if(m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, Properties.Resources.Folder);
				return;
			}

			if (!m_selectedEntry.CanNavigate)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, Properties.Resources.Folder);
				return;
			}
		}

		/// <summary>
		/// Replaces the whole path with the entry's own RelativePath instead of appending to it, so
		/// a folder found by a deep search opens at its real location.
		/// </summary>
		void ExecuteNavigate(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			StopBuildTask();

			if(m_selectedEntry == null)
			{
				return;
			}

			if (!m_selectedEntry.CanNavigate)
			{
				return;
			}

			m_relativePath.Clear();
			foreach (var p in m_selectedEntry.RelativePath)
			{
				m_relativePath.Add(p);
			}

			SetSearchText("");
			UpdateLibraryEntries();
		}

		/// <summary>
		/// Ends each folder name with a backslash: ["Games","A"] gives "Games\A\", and the info
		/// text adds the root name, e.g. "Library: Games\A\".
		/// </summary>
		void UpdateCurrentRelativePath()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var relativePath in m_relativePath)
			{
				sb.AppendFormat("{0}\\", relativePath);
			}

			CurrentRelativePath = sb.ToString();

			CurrentRelativePathInfo = string.Format("{0}: {1}", SelectedRoot != null?SelectedRoot.Name : "",sb);
		}

		public string CurrentRelativePathInfo
		{
			get { return (string)GetValue(CurrentRelativePathInfoProperty); }
			set { SetValue(CurrentRelativePathInfoProperty, value); }
		}

		public string CurrentRelativePath
		{
			get { return (string)GetValue(CurrentRelativePathProperty); }
			set { SetValue(CurrentRelativePathProperty, value); }
		}

		public string CurrentActionInfo
		{
			get { return (string)GetValue(CurrentActionInfoProperty); }
			set { SetValue(CurrentActionInfoProperty, value); }
		}

		#endregion

		#region CommandUnzip
		public GUICommand CommandUnzip
		{
			get;
			private set;
		}

		/// <summary>
		/// Unzip needs a selected entry whose CanUnzip is set.
		/// </summary>
		void CanExecuteUnzip(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if(m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "ZIP");
				return;
			}

			if (!m_selectedEntry.CanUnzip)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "ZIP");
				return;
			}
		}

		/// <summary>
		/// Extracts the zip into a folder named after it beside the zip, refreshes the listing,
		/// then looks for that folder by name in CurrentLibraryEntries and selects it.
		/// </summary>
		void ExecuteUnzip(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			if(m_selectedEntry == null)
			{
				return;
			}

			string extractPath;
			if (!unzip(m_selectedEntry.LocalPath, out extractPath))
			{
				return;
			}

			UpdateLibraryEntries();

			// Select directory for file browser
			string fullDirPath = Path.GetFullPath(extractPath);
			// The last component is the folder name: "C:\lib\Game" splits into "C:", "lib" and
			// "Game", and "Game" is compared case-insensitively.
			var components = fullDirPath.Split(Path.DirectorySeparatorChar);
			if (components == null)
			{
				return;
			}

			if (components.Length == 0)
			{
				return;
			}

			fullDirPath = components[components.Length - 1];
			
			foreach(var entry in CurrentLibraryEntries)
			{
				if (entry.Name.Equals(fullDirPath, StringComparison.OrdinalIgnoreCase))
				{
					SelectedEntry = entry;
					break;
				}
			}
		}
		#endregion

		#region CommandDownload
		public GUICommand CommandDownload
		{
			get;
			private set;
		}

		/// <summary>
		/// Download needs an entry whose URI scheme is ftp or http and whose CanDownload is set.
		/// Uri reports schemes in lower case, so the ordinal Equals here matches them.
		/// </summary>
		void CanExecuteDownload(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NothingSelected);
				return;
			}

			if (!m_selectedEntry.Uri.Scheme.Equals("ftp") && !m_selectedEntry.Uri.Scheme.Equals("http"))
			{
				e.SetCannnotExecute(Properties.Resources.Unsupported, m_selectedEntry.Uri.Scheme);
				return;
			}

			if (!m_selectedEntry.CanDownload)
			{
				e.SetCannnotExecute(Properties.Resources.Unsupported, m_selectedEntry.Uri.Scheme);
				return;
			}
		}

		/// <summary>
		/// Starts a download into the first root's folder under the file's own name, tracks the
		/// task and relists when the task ends.
		/// </summary>
		void ExecuteDownload(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				return;
			}

			// The target is root 0: a library at "C:\lib" and a file "x.d64" give "C:\lib\x.d64".
			string localPath = Path.Combine(m_rootCollection[0].LocalPath, Path.GetFileName(m_selectedEntry.Uri.LocalPath));
			// A new token source is made only when nothing is pending, so concurrent downloads
			// share one source and a single Stop cancels them all.
			if (m_downloadTasks.Count == 0)
			{
				m_cancelDownloads = new CancellationTokenSource();
			}

			Task task = null;
			// http URIs go to GdbDirectory and ftp URIs to FtpDirectory; any other scheme starts
			// nothing.
			if (m_selectedEntry.Uri.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase))
			{
				task = GdbDirectory.Download(m_cancelDownloads.Token, m_selectedEntry.AbsolutePath, localPath);
			}
			else if (m_selectedEntry.Uri.Scheme.Equals("ftp", StringComparison.OrdinalIgnoreCase))
			{
				task = FtpDirectory.Download(m_cancelDownloads.Token, m_selectedEntry.AbsolutePath, localPath);
			}

			if (task == null)
			{
				return;
			}

			m_downloadTasks.Add(task);
			UpdateCommands();
			
			// The continuation runs on the synchronization context captured here, so list changes
			// and the message box happen on that thread. It is passed the download token, so a
			// cancel skips it and StopDownloadTasks empties the list itself.
			task.ContinueWith((x) => 
			{
				m_downloadTasks.Remove(x);
				if (m_downloadTasks.Count == 0)
				{
					m_cancelDownloads.Dispose();
					m_cancelDownloads = null;
				}

				// Only the inner exception's message is shown; a fault without an inner exception
				// shows nothing.
				if (x.Exception != null)
				{
					if (x.Exception.InnerException != null)
					{
						System.Windows.MessageBox.Show(m_window, x.Exception.InnerException.Message, "Download", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
				
				// Relisting lets the downloaded file appear when the current folder is the
				// download folder.
				UpdateLibraryEntries();
			}, m_cancelDownloads.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}
		#endregion

		/// <summary>
		/// Raised by the five load commands with a load type, the unescaped local path and a device
		/// number.
		/// </summary>
		public event OnLoadEvent OnLoad;

		#region CommandLoadState
		public GUICommand CommandLoadState
		{
			get;
			private set;
		}

		void CanExecuteLoadState(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if(m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "YACE");
				return;
			}

			if (!m_selectedEntry.CanLoadState)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "YACE");
				return;
			}
		}

		/// <summary>
		/// LocalPath is unescaped first, so "My%20Game.yace" reaches the handler as "My Game.yace".
		/// </summary>
		void ExecuteLoadState(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			if(m_selectedEntry == null)
			{
				return;
			}

			if (OnLoad != null) OnLoad(LoadType.State, Uri.UnescapeDataString(m_selectedEntry.LocalPath), 0);
		}
		#endregion

		#region CommandLoadMemory
		public GUICommand CommandLoadMemory
		{
			get;
			private set;
		}

		void CanExecuteLoadMemory(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "T64, PRG");
				return;
			}

			if (!m_selectedEntry.CanLoadMemory)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "T64, PRG");
				return;
			}
		}

		void ExecuteLoadMemory(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				return;
			}

			if (OnLoad != null) OnLoad(LoadType.Memory, Uri.UnescapeDataString(m_selectedEntry.LocalPath), 0);
		}
		#endregion

		#region CommandLoadDisc
		public GUICommand CommandLoadDisc
		{
			get;
			private set;
		}

		void CanExecuteLoadDisc(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "G64, D64");
				return;
			}

			if (!m_selectedEntry.CanLoadDrive)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "G64, D64");
				return;
			}
		}

		/// <summary>
		/// Drive loads default to device 8, and a command parameter replaces that, e.g. "9" loads
		/// into device 9. int.Parse throws when the parameter is not a whole number.
		/// </summary>
		void ExecuteLoadDisc(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				return;
			}
			int devNr = 8;
			if (e.ExecuteParameter != null)
			{
				devNr = int.Parse(e.ExecuteParameter.ToString());
			}

			if (OnLoad != null) OnLoad(LoadType.Drive, Uri.UnescapeDataString(m_selectedEntry.LocalPath), devNr);
		}
		#endregion

		#region CommandLoadTemplate
		public GUICommand CommandLoadTemplate
		{
			get;
			private set;
		}

		public GUICommand CommandLoadCartridge
		{
			get;
			private set;
		}

		void CanExecuteLoadTemplate(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "Y3D");
				return;
			}

			if (!m_selectedEntry.CanLoadTemplate3D)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "Y3D");
				return;
			}
		}

		void ExecuteLoadTemplate(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				return;
			}

			if (OnLoad != null) OnLoad(LoadType.Tempate3D, Uri.UnescapeDataString(m_selectedEntry.LocalPath), 0);
		}

		void CanExecuteLoadCartridge(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "CRT");
				return;
			}

			if (!m_selectedEntry.CanLoadCartridge)
			{
				e.SetCannnotExecute(Properties.Resources.NoFileSelected, "CRT");
				return;
			}
		}

		void ExecuteLoadCartridge(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
		{
			if (m_selectedEntry == null)
			{
				return;
			}

			if (OnLoad != null) OnLoad(LoadType.Cartridge, Uri.UnescapeDataString(m_selectedEntry.LocalPath), 0);
		}

		#endregion

		#endregion

		#region File list

		public ObservableCollection<LibraryEntry> CurrentLibraryEntries { get; private set; }

		/// <summary>
		/// Runs on every dependency property change. A new root path relists; a new root resets
		/// search and path, then sets CurrentRootPath, which relists through the first branch only
		/// if the path value actually changes.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == CurrentRootPathProperty)
			{
				UpdateLibraryEntries();
			}

			if (e.Property == SelectedRootProperty)
			{
				StopBuildTask();
				SetSearchText("");
				m_relativePath.Clear();
				// Expects a non-null SelectedRoot, since its AbsolutePath is read here.
				CurrentRootPath = SelectedRoot.AbsolutePath;
			}
		}

    
		/// <summary>
		/// Stops the old listing, updates the path texts, queues a clear of the entries, and starts
		/// a worker chosen by the root's URI scheme. An unknown scheme starts nothing and leaves
		/// m_building false.
		/// </summary>
		void UpdateLibraryEntries()
		{
			StopBuildTask();

			UpdateCurrentRelativePath();
			// queued behind the entries that the stopped listing already posted
			Dispatcher.BeginInvoke(new VoidDelegate(CurrentLibraryEntries.Clear));

			// UriBuilder turns a plain path such as "C:\lib" into a file URI, so local roots take
			// the "file" branch.
			UriBuilder uri = new UriBuilder(CurrentRootPath);
			m_building = true;
			UpdateCommands();

			// StopBuildTask has already disposed the previous source, so each listing gets its
			// own.
			m_cancelBuild = new CancellationTokenSource();

			if (uri.Scheme.Equals("file", StringComparison.OrdinalIgnoreCase))
			{
				m_buildTask = StartBuildFileLibrary(m_relativePath);
			}
			else if (uri.Scheme.Equals("ftp", StringComparison.OrdinalIgnoreCase))
			{
				m_buildTask = StartBuildFtpLibrary(m_relativePath);
			}
			else if (uri.Scheme.Equals("gdb", StringComparison.OrdinalIgnoreCase))
			{
				m_buildTask = StartBuildGdbLibrary(m_relativePath);
			}
			else
			{
				m_cancelBuild.Dispose();
				m_cancelBuild = null;
				m_building = false;
			}

			UpdateCommands();
		}

		delegate void StringDelegate(string action, string text);

		/// <summary>
		/// Queues the status update on the dispatcher so worker threads never set the dependency
		/// property themselves. The text joins action and path with a space, so two empty strings
		/// leave a lone space.
		/// </summary>
		void UpdateActionTextSync(string action, string text)
		{
			Dispatcher.BeginInvoke(new StringDelegate(UpdateActionText), action, text);
		}

		void UpdateActionText(string action, string text)
		{
			CurrentActionInfo = string.Format("{0} {1}", action, text);
		}

		/// <summary>
		/// The path is copied and CurrentRootPath is read here on the UI thread, because the worker
		/// changes its list while it recurses and may not read dependency properties. In search
		/// mode the worker starts after a cancellable delay of 700 ms for FTP and 600 ms for the
		/// other sources; a cancel during the delay skips the continuation.
		/// </summary>
		Task StartBuildFtpLibrary(IEnumerable<string> relativePath)
		{
			List<string> newRelativePath = new List<string>(relativePath);
			string enumPath = CurrentRootPath;

			if (m_searchMode)
			{
				return Task.Delay(700, m_cancelBuild.Token).ContinueWith(t =>
				{
					BuildFtpLibraryTask(newRelativePath, enumPath);
				}, m_cancelBuild.Token );
			}
			else
			{
				return Task.Run(() =>
				{
					BuildFtpLibraryTask(newRelativePath, enumPath);
				}, m_cancelBuild.Token);
			}
			
		}

		Task StartBuildFileLibrary(IEnumerable<string> relativePath)
		{
			List<string> newRelativePath = new List<string>(relativePath);
			string enumPath = CurrentRootPath;

			if (m_searchMode)
			{
				return Task.Delay(600, m_cancelBuild.Token).ContinueWith(t =>
				{
					BuildFileLibraryTask(newRelativePath, enumPath);
				}, m_cancelBuild.Token);
			}
			else
			{
				return Task.Run(() =>
				{
					BuildFileLibraryTask(newRelativePath, enumPath);
				}, m_cancelBuild.Token);
			}
			
		}

		Task StartBuildGdbLibrary(IEnumerable<string> relativePath)
		{
			List<string> newRelativePath = new List<string>(relativePath);
			string enumPath = CurrentRootPath;

			if (m_searchMode)
			{
				return Task.Delay(600, m_cancelBuild.Token).ContinueWith(t =>
				{
					BuildGdbLibraryTask(newRelativePath, enumPath);
				}, m_cancelBuild.Token);
			}
			else
			{
				return Task.Run(() =>
				{
					BuildGdbLibraryTask(newRelativePath, enumPath);
				}, m_cancelBuild.Token);
			}
		}
	   
		/// <summary>
		/// Cancels the current listing and waits for it. Wait throws when the task or its delay was
		/// cancelled, and that is swallowed. The source is disposed only after the wait, because
		/// the worker reads it until it returns, and m_building is left as the worker set it.
		/// </summary>
		void StopBuildTask()
		{
			if (m_buildTask == null)
			{
				return;
			}

			m_cancelBuild.Cancel();
			try
			{
				m_buildTask.Wait();
			}
			catch (Exception)
			{ }

			m_buildTask = null;
			m_cancelBuild.Dispose();
			m_cancelBuild = null;
			UpdateCommands();
		}

		/// <summary>
		/// Runs the builder, then clears m_building and queues UpdateCommands. This also runs after
		/// a cancel in the middle of a walk, since the builders just return early.
		/// </summary>
		void BuildGdbLibraryTask(List<string> relativePath, string enumPath)
		{
			BuildGdbLibrary(relativePath, new Uri(enumPath));
			m_building = false;
			UpdateCommandsAsync();
		}

		/// <summary>
		/// Appends each folder to the root: "C:\lib" with ["Games","A"] gives "C:\lib\Games\A".
		/// </summary>
		void BuildFileLibraryTask(List<string> relativePath, string enumPath)
		{
			foreach (var p in (relativePath))
			{
				enumPath = Path.Combine(enumPath, p);
			}
			BuildFileLibrary(relativePath, new Uri(enumPath));
			m_building = false;
			UpdateCommandsAsync();
		}

		
		/// <summary>
		/// Joins the path the same way for FTP, then adds a trailing slash so the URI names a
		/// directory: a root ending in "/pub/" with ["games"] gives ".../pub/games/".
		/// </summary>
		void BuildFtpLibraryTask(List<string> relativePath, string enumPath)
		{
			foreach (var p in (relativePath))
			{
				enumPath = Path.Combine(enumPath, p);
			}

			if (enumPath.Last() != '/')
			{
				enumPath += '/';
			}

			BuildFtpLibrary(relativePath, new Uri(enumPath));
			m_building = false;
			UpdateCommandsAsync();
		}

		/// <summary>
		/// Lists one gdb level through GdbDirectory, folders first, then files whose extension
		/// passes FileFilter. In search mode it recurses into every folder with the same URI and
		/// the grown path, and adds only names that contain the search text.
		/// </summary>
		void BuildGdbLibrary(List<string> releativePath, Uri enumUri)
		{
			if (m_cancelBuild.Token.IsCancellationRequested)
			{
				return;
			}

			
			UpdateActionTextSync(m_searchMode ? Properties.Resources.Searching : Properties.Resources.Loading, enumUri.LocalPath);

			// Without a connection string from SetGamebaseConnections, the listing ends empty and
			// the status is cleared.
			if (string.IsNullOrWhiteSpace(m_gamebaseConnection))
			{
				UpdateActionTextSync("", "");
				return;
			}

			GdbDirectory gdbDirectory = new GdbDirectory(enumUri, releativePath, m_gamebaseConnection);

			try
			{
				foreach (var directory in gdbDirectory.EnumerateDirectories())
				{
					if (m_cancelBuild.Token.IsCancellationRequested)
					{
						return;
					}
					// Folder entries keep this level's URI; only their path lists tell them apart.
					Uri addUri = enumUri;
					// The shared list grows for this folder and shrinks again after the recursion.
					// The Add*Sync methods copy it because the dispatcher runs each add later.
					releativePath.Add(directory.DisplayName);
					
					if (!m_searchMode)
					{
						AddFolderEntrySync(releativePath, directory.DisplayName, null, addUri);
					}
					else if (directory.DisplayName.IndexOf(m_searchText, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						AddFolderEntrySync(releativePath, directory.DisplayName, null, addUri);
					}

					if (m_searchMode)
					{
						BuildGdbLibrary(releativePath, enumUri);
					}

					releativePath.RemoveAt(releativePath.Count - 1);
				}

				foreach (var file in gdbDirectory.EnumerateFiles())
				{
					if (m_cancelBuild.Token.IsCancellationRequested)
					{
						return;
					}

					if (!string.IsNullOrEmpty(file.Extension) && FileFilter.IndexOf(file.Extension, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						StringBuilder descriptionStringBuilder = new StringBuilder();

						// The description lists genre, year, publisher and cracker, then the
						// joystick ports (both shown as "Joystick 1+2"), then PAL and NTSC when
						// set.
						descriptionStringBuilder.AppendFormat("Genre: {0}\nYear: {1}\nPublisher: {2}\nCracker: {3}", file.Category, file.Year, file.Publisher, file.Cracker);
						if (file.Joystick1 && file.Joystick2)
						{
							descriptionStringBuilder.Append("\nJoystick 1+2");
						}
						else
						{
							if (file.Joystick1)
							{
								descriptionStringBuilder.Append("\nJoystick 1");
							}
							if (file.Joystick2)
							{
								descriptionStringBuilder.Append("\nJoystick 2");
							}
						}

						if (file.PAL)
						{
							descriptionStringBuilder.Append("\nPAL");
						}

						if (file.NTSC)
						{
							descriptionStringBuilder.Append("\nNTSC");
						}

						// The download URI joins the first configured download path with
						// file.Filename.
						Uri addUri = new Uri(Path.Combine(m_gamebaseDownloadPaths[0], file.Filename));
						
						if (!m_searchMode)
						{
							AddDownloadEntrySync(releativePath, file.Name, descriptionStringBuilder.ToString(), addUri);
						}
						else if (file.Name.IndexOf(m_searchText, StringComparison.OrdinalIgnoreCase) >= 0)
						{
							AddDownloadEntrySync(releativePath, file.Name, descriptionStringBuilder.ToString(), addUri);
						}
					}
				}
			}
			catch (Exception)
			{
				// Access violation directory
			}
			UpdateActionTextSync("", "");
		}
		

		/// <summary>
		/// Lists a local folder with DirectoryInfo, subfolders first, then files whose extension
		/// passes FileFilter, each with a size text. Search mode recurses into every subfolder and
		/// keeps only names that contain the text. A folder that cannot be read ends its level
		/// through the catch.
		/// </summary>
		void BuildFileLibrary(List<string> releativePath, Uri enumUri)
		{
			if (m_cancelBuild.Token.IsCancellationRequested)
			{
				return;
			}
			
			UpdateActionTextSync( m_searchMode? Properties.Resources.Searching : Properties.Resources.Loading , enumUri.LocalPath);

			DirectoryInfo dirInfo = new DirectoryInfo(enumUri.LocalPath);

			try
			{
				foreach (var directory in dirInfo.EnumerateDirectories())
				{
					if (m_cancelBuild.Token.IsCancellationRequested)
					{
						return;
					}

					Uri addUri = new Uri(Path.Combine(enumUri.LocalPath, directory.Name));
					releativePath.Add(directory.Name);

					if (!m_searchMode)
					{
						AddFolderEntrySync(releativePath, directory.Name, null, addUri);
					}
					else if (directory.Name.IndexOf(m_searchText, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						AddFolderEntrySync(releativePath, directory.Name, null, addUri);
					}

					if (m_searchMode)
					{
						BuildFileLibrary(releativePath, addUri);
					}

					releativePath.RemoveAt(releativePath.Count - 1);
				}

				foreach (var file in dirInfo.EnumerateFiles())
				{
					if (m_cancelBuild.Token.IsCancellationRequested)
					{
						return;
					}

					if (!string.IsNullOrEmpty(file.Extension) && FileFilter.IndexOf(file.Extension, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						// The size is in whole kilobytes by integer division: 174848 bytes gives
						// "170KB", and a file under 1024 bytes shows "0KB".
						string description = string.Format("{0}KB", file.Length / 1024);
						Uri addUri = new Uri(Path.Combine(enumUri.LocalPath, file.Name));

						if (!m_searchMode)
						{
							AddFileEntrySync(releativePath, file.Name, description, addUri);
						}
						else if (file.Name.IndexOf(m_searchText, StringComparison.OrdinalIgnoreCase) >= 0)
						{
							AddFileEntrySync(releativePath, file.Name, description, addUri);
						}
					}
				}
			}
			catch (Exception)
			{
				// Access violation directory
			}

			// Cleared after every level, including the levels reached by recursion.
			UpdateActionTextSync("", "");
		}

		/// <summary>
		/// Follows the same pattern through FtpDirectory. Files become download entries without a
		/// description, and folder URIs end in "/" so a recursive call lists inside them.
		/// </summary>
		void BuildFtpLibrary(List<string> releativePath, Uri enumUri)
		{
			if (m_cancelBuild.Token.IsCancellationRequested)
			{
				return;
			}
			
			UpdateActionTextSync(m_searchMode ? Properties.Resources.Searching : Properties.Resources.Loading, enumUri.AbsoluteUri);

			FtpDirectory ftpDirectory = FtpDirectory.Create(enumUri.AbsoluteUri);
			try
			{
				foreach (var directory in ftpDirectory.EnumerateDirectories())
				{
					if (m_cancelBuild.Token.IsCancellationRequested)
					{
						return;
					}

					// Path.Combine adds no separator after a URI that already ends in "/", so
					// ".../pub/" and "games" give ".../pub/games/".
					Uri addUri = new Uri(Path.Combine(enumUri.AbsoluteUri, directory.Name + "/"));
					releativePath.Add(directory.Name);

					if (!m_searchMode)
					{
						AddFolderEntrySync(releativePath, directory.Name, null, addUri);
					}
					else if (directory.Name.IndexOf(m_searchText, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						AddFolderEntrySync(releativePath, directory.Name, null, addUri);
					}

					if (m_searchMode)
					{
						BuildFtpLibrary(releativePath, addUri);
					}

					releativePath.RemoveAt(releativePath.Count - 1);
				}

				foreach (var file in ftpDirectory.EnumerateFiles())
				{
					if (m_cancelBuild.Token.IsCancellationRequested)
					{
						return;
					}

					if (!string.IsNullOrEmpty(file.Extension) && FileFilter.IndexOf(file.Extension, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						Uri addUri = new Uri(Path.Combine(enumUri.AbsoluteUri, file.Name));
						if (!m_searchMode)
						{
							AddDownloadEntrySync(releativePath, file.Name, null, addUri);
						}
						else if (file.Name.IndexOf(m_searchText, StringComparison.OrdinalIgnoreCase) >= 0)
						{
							AddDownloadEntrySync(releativePath, file.Name, null, addUri);
						}
					}
				}
			}
			catch (Exception)
			{
				// Access violation directory
			}

			UpdateActionTextSync("", "");
		}

		delegate void VoidDelegate();
		/// <summary>
		/// Lets worker threads refresh the commands by queuing UpdateCommands on the window's
		/// dispatcher.
		/// </summary>
		void UpdateCommandsAsync()
		{
			m_window.Dispatcher.BeginInvoke(new VoidDelegate(UpdateCommands));
		}

		delegate void AddEntryDelegate(IEnumerable<string> relativePath, string name, string description, Uri addUri);

		/// <summary>
		/// Queues the add on the window's dispatcher with a copy of the path, because the caller
		/// keeps changing its list before the queued call runs. The download, file and folder
		/// variants differ only in the entry type they create.
		/// </summary>
		void AddDownloadEntrySync(IEnumerable<string> relativePath, string name, string description, Uri addUri)
		{
			m_window.Dispatcher.BeginInvoke(new AddEntryDelegate(AddDownloadEntry), new List<string>(relativePath), name, description, addUri);
		}

		void AddDownloadEntry(IEnumerable<string> relativePath, string name, string description, Uri addUri)
		{
			CurrentLibraryEntries.Add(new LibraryEntryDownload(relativePath, addUri, name, description));
		}

		void AddFileEntrySync(IEnumerable<string> relativePath, string name, string description, Uri addUri)
		{
			m_window.Dispatcher.BeginInvoke(new AddEntryDelegate(AddFileEntry), new List<string>(relativePath), name, description, addUri);
		}

		void AddFileEntry(IEnumerable<string> relativePath, string name, string description, Uri addUri)
		{
			CurrentLibraryEntries.Add(new LibraryEntryFile(relativePath, addUri, name, description));
		}

		void AddFolderEntrySync(IEnumerable<string> relativePath, string name, string description, Uri addUri)
		{
			m_window.Dispatcher.BeginInvoke(new AddEntryDelegate(AddFolderEntry), new List<string>(relativePath), name, description, addUri);
		}
		
		/// <summary>
		/// Folder entries take no description, so the argument is dropped.
		/// </summary>
		void AddFolderEntry(IEnumerable<string> relativePath, string name, string description, Uri addUri)
		{
			CurrentLibraryEntries.Add(new LibraryEntryFolder(relativePath, addUri, name));
		}

		#endregion

		#region Emu stuff

		public BitmapSource StatePreview
		{
			get { return (BitmapSource)GetValue(StatePreviewProperty); }
			set { SetValue(StatePreviewProperty, value); }
		}

		public string CurrentRootPath
		{
			get { return (string)GetValue(CurrentRootPathProperty); }
			set { SetValue(CurrentRootPathProperty, value); }
		}
		#endregion


		/// <summary>
		/// Hands the URL to the shell through Process.Start.
		/// </summary>
		public void navigate(string url)
		{
			Process.Start(url);
		}

		/// <summary>
		/// Extracts into destPath. On failure it shows the message in a box through the window's
		/// dispatcher and returns false.
		/// </summary>
		bool unzip(string sourceFile, string destPath)
		{
			try
			{
				ZipFile.ExtractToDirectory(sourceFile, destPath);
			}
			catch (Exception e)
			{
				m_window.Dispatcher.Invoke(new Action<string>(unzipError), e.Message);
				return false;
			}
			return true;
		}

		void unzipError(string errorMessage)
		{
			System.Windows.MessageBox.Show(m_window, errorMessage, "Unzip", MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Extracts a zip into a folder named after it beside the zip, so "C:\lib\Game.zip" goes to
		/// "C:\lib\Game". ExtractToDirectory is reached only with a new or empty folder.
		/// </summary>
		bool unzip(string sourceFile, out string extractPath)
		{
			string basePath = Path.GetDirectoryName(sourceFile);
			string fileName = Path.GetFileNameWithoutExtension(sourceFile);

			extractPath = Path.Combine(basePath, fileName);
			if (!Directory.Exists(extractPath))
			{
				Directory.CreateDirectory(extractPath);
			}
			else if (Directory.EnumerateFileSystemEntries(extractPath).Any())
			{
				// unzipped before: its files are there
				return true;
			}

			return unzip(sourceFile, extractPath);
		}

		/// <summary>
		/// The comparison ignores case, so ".ZIP" counts too.
		/// </summary>
		private static bool isZipFile(string fileName)
		{
			return Path.GetExtension(fileName).Equals(".zip", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Shows a file dialog. A chosen zip is extracted beside itself and a second dialog opens
		/// in the extracted folder, and that pick is returned. Returns null on cancel or when
		/// extraction fails.
		/// </summary>
		public string OpenFileSelectDialogWithZip(string folder, string filter)
		{
			string fileName = OpenFileSelectDialog(folder, filter);
			if (fileName == null)
			{
				return null;
			}

			if (isZipFile(fileName))
			{
				string zipFolder = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName));

				if (!Directory.Exists(zipFolder))
				{
					Directory.CreateDirectory(zipFolder);
				}

				// The out argument overwrites zipFolder with the same folder path computed above.
				if (unzip(fileName, out zipFolder))
				{
					fileName = OpenFileSelectDialog(zipFolder, filter);
					return fileName;
				}
			}
			else
			{
				return fileName;
			}

			return null;
		}

		/// <summary>
		/// Returns the chosen folder, or null unless the dialog ends with OK. A non-null folder
		/// sets the starting selection.
		/// </summary>
		public string OpenFolderSelectDialog(string description, string folder)
		{
			var dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.Description = description;
			if (folder != null)
			{
				dialog.SelectedPath = folder;
			}
			DialogResult result = dialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				return dialog.SelectedPath;
			}
			return null;
		}

		/// <summary>
		/// ShowDialog returns a nullable bool, and anything but true gives null.
		/// </summary>
		public string OpenFileSelectDialog(string folder, string filter)
		{
			var dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.InitialDirectory = folder;
			dialog.Filter = filter;

			bool? result = dialog.ShowDialog(m_window);
			if (result.GetValueOrDefault() == false || result.HasValue == false)
			{
				return null;
			}

			return dialog.FileName;
		} 

		/// <summary>
		/// Stops the listing first, then cancels the downloads and waits for them; both waits block
		/// the caller.
		/// </summary>
		public void Dispose()
		{
			StopBuildTask();
			StopDownloadTasks();
		}

		/// <summary>
		/// Cancels every download through the shared token and waits. WaitAll throws for cancelled
		/// or failed tasks, which is swallowed, and the list is emptied here because continuations
		/// given the cancelled token are skipped.
		/// </summary>
		void StopDownloadTasks()
		{
			if (m_downloadTasks.Count == 0)
			{
				return;
			}

			m_cancelDownloads.Cancel();
			try
			{
				Task.WaitAll(m_downloadTasks.ToArray());
			}
			catch (Exception)
			{ }

			m_downloadTasks.Clear();
		}

		/// <summary>
		/// Each address becomes a root entry in the constructor, placed after the drives.
		/// </summary>
		static string[] s_ftpServer = new string[]
		{
			"ftp://arnold.c64.org/pub/",
			"ftp://ftp.ucsd.edu/midi/software/",
			"ftp://ftp.userfiles.example/pub/user/member/",
			"ftp://ftp.scs-trc.net/pub/",
			"ftp://c64.rulez.org/pub/",
			"ftp://8bitfiles.net/mirrors/ftp.cbmnet.com/",
			"ftp://8bitfiles.net/mirrors/ftp.nih.at/pub/",
			"ftp://ftp.ludd.luth.se/pub/"
		};

		/// <summary>
		/// Stores the gdb connection string and download paths. BuildGdbLibrary reads both but uses
		/// only the first download path.
		/// </summary>
		internal void SetGamebaseConnections(string gamebaseConnection, string[] downloadPaths)
		{
			m_gamebaseConnection = gamebaseConnection;
			m_gamebaseDownloadPaths = downloadPaths;
		}

		/// <summary>
		/// Empty until SetGamebaseConnections runs, and gdb listings stay empty while it is.
		/// </summary>
		string m_gamebaseConnection;
		string[] m_gamebaseDownloadPaths;
	}
}
