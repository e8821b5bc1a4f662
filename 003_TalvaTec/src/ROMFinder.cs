/*
 * Downloads the missing ROM files into a "ROMs" folder, one URL at a time, by chaining WebClient
 * completion callbacks. StartDownloadFiles resets the URL index and calls DownloadFiles. That
 * method counts the missing ROMs, skips URLs whose target file already exists, and queues the next
 * download on the dispatcher. Completed unzips the result, reports each file with its ROMType and
 * calls DownloadFiles again. The loop ends when no ROM is missing or the URL list is used up,
 * which clears IsRunning and raises OnDownloadEnd. Only one WebClient is live at a time, and
 * m_destFileName links each download to its completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Threading;
using System.IO.Compression;
using System.ComponentModel;

namespace TalvaTec
{
    class ROMFinder
    {
        #region member
        /// <summary>
        /// Index of the next URL in m_fileUrls. It moves past a URL as soon as that URL is queued,
        /// so a URL that fails is not tried again in the same run.
        /// </summary>
        private int m_currentFileUrlIndex;
        private string m_destFolder;
        Dispatcher m_dispatcher;
        WebClient m_webClient;

        private delegate void DownloadFileSyncDelegate(int missingFiles, string fileUrl);
        /// <summary>
        /// Values 0 to 4 follow the order of s_romFiles, because Completed casts the matching array
        /// index to this enum. Both must be reordered together.
        /// </summary>
        public enum ROMType
        {
            Kernal,
            Basic,
            Chars,
            DriveC000,
            DriveE000,
            Unknown = 99
        };

        /// <summary>
        /// Target names inside the ROMs folder. A file counts as present when a file of exactly
        /// this name exists there.
        /// </summary>
        public static string[] s_romFiles =
        {
            "kernal.901227-03.bin",
            "basic.901226-01.bin",
            "characters.901225-01.bin",
            "1541-c000.325302-01.bin",
            "1541-e000.901229-03.bin",
        };

        public static string[] s_zipUrls =
        {
            "http://www.roms.example/Download/ROMs/ROMs.zip",
        };
        public static string[] s_binKernalUrls =
        {
            "http://www.roms.example/Download/ROMs/kernal.901227-03.bin",
            "http://www.zimmers.net/anonftp/pub/cbm/firmware/computers/c64/kernal.901227-03.bin",
        };
        public static string[] s_binBasicUrls =
        {
            "http://www.roms.example/Download/ROMs/basic.901226-01.bin",
            "http://www.zimmers.net/anonftp/pub/cbm/firmware/computers/c64/basic.901226-01.bin",
        };
        public static string[] s_binCharUrls =
        {
            "http://www.roms.example/Download/ROMs/characters.901225-01.bin",
            "http://www.zimmers.net/anonftp/pub/cbm/firmware/computers/c64/characters.901225-01.bin",
        };
        public static string[] s_bin1541C000Urls =
        {
            "http://www.roms.example/Download/ROMs/1541-c000.325302-01.bin",
            "http://www.zimmers.net/anonftp/pub/cbm/firmware/drives/new/1541/1541-c000.325302-01.bin",
        };
        public static string[] s_bin1541E000Urls =
        {
            "http://www.roms.example/Download/ROMs/1541-e000.901229-03.bin",
            "http://www.zimmers.net/anonftp/pub/cbm/firmware/drives/new/1541/1541-e000.901229-03.bin",
        };

        /// <summary>
        /// The archive is tried first, then two alternatives for each ROM. If the archive supplies
        /// every ROM, later URLs are skipped because their target files now exist.
        /// </summary>
        List<string> m_fileUrls = new List<string>();

        /// <summary>
        /// Path of the file being downloaded now. Completed deletes it on error or unzips it.
        /// </summary>
        string m_destFileName;

        public delegate void DownloadProgressDelegate(int progressPercentage);
        public delegate void DownloadStartDelegate(int missingFiles, string destFileName);
        public delegate void DownloadDoneDelegate(string destFileName, ROMType romType, bool canceled);
        public delegate void DownloadErrorDelegate(Exception downloadException);
        public delegate void DownloadEndDelegate();

        public event DownloadProgressDelegate OnDownloadProgress;
        public event DownloadStartDelegate OnDownloadStart;
        public event DownloadDoneDelegate OnDownloadDone;
        public event DownloadErrorDelegate OnDownloadError;
        public event DownloadEndDelegate OnDownloadEnd;
        #endregion member

        #region properties
        public bool IsRunning { get; private set; }
        #endregion properties

        #region functions
        /// <summary>
        /// Creates the ROMs folder if it is absent, so later File.Exists checks and downloads have
        /// a valid target.
        /// </summary>
        public ROMFinder(Dispatcher dispatcher, string docFolder)
        {
            m_dispatcher = dispatcher;
            m_destFolder = Path.Combine(docFolder, "ROMs");
            if (!Directory.Exists(m_destFolder))
            {
                Directory.CreateDirectory(m_destFolder);
            }
            m_fileUrls.Add(s_zipUrls[0]);
            m_fileUrls.Add(s_binKernalUrls[0]);
            m_fileUrls.Add(s_binKernalUrls[1]);
            m_fileUrls.Add(s_binCharUrls[0]);
            m_fileUrls.Add(s_binCharUrls[1]);
            m_fileUrls.Add(s_binBasicUrls[0]);
            m_fileUrls.Add(s_binBasicUrls[1]);
            m_fileUrls.Add(s_bin1541E000Urls[0]);
            m_fileUrls.Add(s_bin1541E000Urls[1]);
            m_fileUrls.Add(s_bin1541C000Urls[0]);
            m_fileUrls.Add(s_bin1541C000Urls[1]);
        }

        /// <summary>
        /// The local file name is the last segment of the URL. The previous client is disposed and
        /// a new one is hooked to Completed and ProgressChanged. OnDownloadStart fires before the
        /// asynchronous transfer starts.
        /// </summary>
        private void DownloadFile(int missingFiles, string fileUrl)
        {
            string fileName = Path.GetFileName(fileUrl);
            m_destFileName = Path.Combine(m_destFolder, fileName);

            m_webClient?.Dispose();
            m_webClient = new WebClient();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            proxy.Credentials = CredentialCache.DefaultCredentials;
            m_webClient.Proxy = proxy;
            m_webClient.DownloadFileCompleted +=
            new AsyncCompletedEventHandler(Completed);
            m_webClient.DownloadProgressChanged +=
                new System.Net.DownloadProgressChangedEventHandler(ProgressChanged);

            OnDownloadStart?.Invoke(missingFiles, m_destFileName);
            m_webClient.DownloadFileAsync(new Uri(fileUrl), m_destFileName);
        }

        /// <summary>
        /// Does nothing unless a run is active. The cancellation then arrives through Completed
        /// with Cancelled set.
        /// </summary>
        public void Cancel()
        {
            if (IsRunning && m_webClient != null)
            {
                m_webClient.CancelAsync();
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnDownloadProgress?.Invoke(e.ProgressPercentage);
        }

        /// <summary>
        /// After an error, the partial file is reported and deleted. A cancel ends the run at once.
        /// Otherwise an error yields an empty list, so nothing is reported and DownloadFiles moves
        /// on to the next URL.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                OnDownloadError?.Invoke(e.Error);
                File.Delete(m_destFileName);
            }
            if (e.Cancelled)
            {
                IsRunning = false;
                OnDownloadDone?.Invoke(null, ROMType.Unknown, true);
                OnDownloadEnd?.Invoke();
                return;
            }
            var unzipFiles = e.Error != null ? new List<string>() : UnzipFiles(m_destFileName);
            foreach(string file in unzipFiles)
            {
                ROMType romType = ROMType.Unknown;
                // The loop has no break, but each name can match at most one entry. Extra files
                // from an archive are reported as Unknown.
                for (int rType = 0; rType < s_romFiles.Length; rType++)
                {
                    if (Path.GetFileName(file).Equals(s_romFiles[rType], StringComparison.OrdinalIgnoreCase))
                    {
                        romType = (ROMType)rType;
                    }
                }
                OnDownloadDone?.Invoke(file, romType, false);
            }
            // Continues the chain. The next download is queued from inside this completion
            // handler.
            DownloadFiles();
        }

        /// <summary>
        /// A non-zip file is returned as it stands. A zip is extracted flat into the ROMs folder by
        /// entry name, then deleted. Any exception is swallowed, so the returned list holds only
        /// the entries handled before the failure.
        /// </summary>
        private List<string> UnzipFiles(string downloadedFile)
        {
            List<string> unzipFiles = new List<string>();
            string ext = Path.GetExtension(downloadedFile);
            if (ext.Equals(".zip", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    using (ZipArchive archive = ZipFile.Open(downloadedFile, ZipArchiveMode.Read))
                    {
                        foreach (ZipArchiveEntry file in archive.Entries)
                        {
                            string destFile = Path.Combine(m_destFolder, file.Name);
                            // a ROM that is already there is kept; a folder entry has no name
                            if (file.Name.Length > 0 && !File.Exists(destFile)) file.ExtractToFile(destFile);
                            unzipFiles.Add(destFile);
                        }
                    }
                    try
                    {
                        File.Delete(downloadedFile);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                unzipFiles.Add(downloadedFile);
            }
            return unzipFiles;
        }

        /// <summary>
        /// IsRunning is set before the first download so that Cancel takes effect at once.
        /// </summary>
        public void StartDownloadFiles()
        {
            IsRunning = true;
            m_currentFileUrlIndex = 0;
            DownloadFiles();
        }

        private void DownloadFiles()
        {
            int missingFiles = 0;
            foreach (string romFile in s_romFiles)
            {
                string destFileName = Path.Combine(m_destFolder, romFile);
                if (!File.Exists(destFileName))
                {
                    missingFiles++;
                }
            }
            // If kernal.901227-03.bin already exists, both kernal URLs are skipped here without a
            // download.
            while (m_currentFileUrlIndex < m_fileUrls.Count && File.Exists(Path.Combine(m_destFolder, Path.GetFileName(m_fileUrls[m_currentFileUrlIndex]))))
            {
                m_currentFileUrlIndex++;
            }
            // Finishes when every ROM is present or no URL is left. In the second case, ROMs may
            // still be missing.
            if (missingFiles == 0 || m_currentFileUrlIndex == m_fileUrls.Count)
            {
                IsRunning = false;
                OnDownloadEnd?.Invoke();
                return;
            }
            // BeginInvoke runs the download on the dispatcher thread. The post-increment makes the
            // next call try the following URL.
            m_dispatcher.BeginInvoke(
                new DownloadFileSyncDelegate(DownloadFileSync),
                new object[] { missingFiles, m_fileUrls[m_currentFileUrlIndex++] });
        }

        /// <summary>
        /// Target of DownloadFileSyncDelegate. It only forwards its arguments to DownloadFile.
        /// </summary>
        private void DownloadFileSync(int missingFile, string fileUrl)
        {
            DownloadFile(missingFile, fileUrl);
        }
        #endregion functions
    }
}
