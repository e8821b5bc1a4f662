/*
 * Lists FTP directories and downloads FTP files. A directory is built from two requests, a plain
 * name listing and a detailed listing, whose lines are matched against each other to split the
 * names into subdirectories and files. A directory whose listing completes goes into a shared
 * static cache of at most 100 entries, and Create checks that cache by exact path before listing
 * again. The listings are returned sorted without regard to case through the two info types'
 * CompareTo. Download streams one remote file into a new local file as a task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TalvaTec
{
    public class FtpDirectoryInfo : IComparable<FtpDirectoryInfo>
    {
        public FtpDirectoryInfo(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        public string Name { get; private set; }

        #region IComparable<FtpDirectoryInfo> Members

        /// <summary>
        /// Compares invariant-lowercased names, so "Games" and "games" compare as equal.
        /// </summary>
        public int CompareTo(FtpDirectoryInfo other)
        {
            return this.Name.ToLowerInvariant().CompareTo(other.Name.ToLowerInvariant());
        }

        #endregion
    }

    public class FtpFileInfo : IComparable<FtpFileInfo>
    {
        public FtpFileInfo(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        public string Name { get; private set; }

        public string Extension { get { return Path.GetExtension(Name); } }

        public int CompareTo(FtpFileInfo other)
        {
            return this.Name.ToLowerInvariant().CompareTo(other.Name.ToLowerInvariant());
        }
    }

    public class FtpDirectory
    {
        /// <summary>
        /// Holds the directories whose listing completed, in the order they were added; the oldest
        /// entry is dropped once the count goes past 100.
        /// </summary>
        private static List<FtpDirectory> s_ftpDirectoryCache = new List<FtpDirectory>();

        /// <summary>
        /// Returns a cached instance whose Path is exactly equal, so case and a trailing slash both
        /// count, and its listing is not refreshed; any other path is listed now by the
        /// constructor.
        /// </summary>
        public static FtpDirectory Create(string path)
        {
            foreach (FtpDirectory fd in s_ftpDirectoryCache)
            {
                if (fd.Path == path)
                    return fd;
            }

            return new FtpDirectory(path);
        }

        public override string ToString()
        {
            return String.Format("{0} [{1} directories, {2} files]", Path, m_directories.Count, m_files.Count);
        }

        List<FtpDirectoryInfo> m_directories = new List<FtpDirectoryInfo>();
        List<FtpFileInfo> m_files = new List<FtpFileInfo>();

        private FtpDirectory(string path)
        {
            Path = path;

            List<string> allNames = new List<string>();

            try
            {
                FtpWebRequest listRequest = WebRequest.Create(path) as FtpWebRequest;
                listRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                using FtpWebResponse ftpResponseList = (FtpWebResponse)listRequest.GetResponse();
                Stream responseStreamList = ftpResponseList.GetResponseStream();
                StreamReader readerList = new StreamReader(responseStreamList);
                while (!readerList.EndOfStream)
                {
                    string line = readerList.ReadLine();
                    // Each name gets a leading space, so a match in a details line needs a space
                    // before the name: " games" matches the end of "... games" but not of "...
                    // oldgames".
                    allNames.Add(" " + line);
                }
                readerList.Close();
                responseStreamList.Close();

                FtpWebRequest detailsRequest = WebRequest.Create(path) as FtpWebRequest;
                detailsRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                using FtpWebResponse ftpResponseDetails = (FtpWebResponse)detailsRequest.GetResponse();
                Stream responseStreamDetails = ftpResponseDetails.GetResponseStream();
                StreamReader readerDetails = new StreamReader(responseStreamDetails);
                while (!readerDetails.EndOfStream)
                {
                    string line = readerDetails.ReadLine();
                    for (int i = 0; i < allNames.Count; i++)
                    {
                        string name = allNames[i];
                        // A name is accepted only if it ends the line and starts after index 10,
                        // so a match inside the first eleven characters of the line is rejected.
                        int idx = line.LastIndexOf(name);
                        if ((idx > 10) && (line.Substring(idx) == name))
                        {
                            // A details line that starts with 'd' is taken as a directory, as in
                            // Unix-style listings; any other matched line is taken as a file.
                            if (line[0] == 'd')
                            {
                                m_directories.Add(new FtpDirectoryInfo(name.Substring(1)));
                            }
                            else
                            {
                                m_files.Add(new FtpFileInfo(name.Substring(1)));
                            }
                            // Removing the matched name keeps a later line from matching it again.
                            // Names that never match appear in neither list, and details lines
                            // that match no name are ignored.
                            allNames.RemoveAt(i);
                            break;
                        }
                    }
                }
                readerDetails.Close();
                responseStreamDetails.Close();

                // The cache is written only after both listings finish; when the count reaches 101
                // the oldest entry is removed, leaving 100.
                s_ftpDirectoryCache.Add(this);
                if (s_ftpDirectoryCache.Count > 100)
                    s_ftpDirectoryCache.RemoveAt(0);
            }
            catch (Exception ex)
            {
                // On any failure the object is not cached, so Create lists the path again next
                // time; the exception message is added as a file entry after any entries already
                // added.
                m_files.Add(new FtpFileInfo(ex.Message));
            }
        }

        public string Path { get; private set; }

        public IEnumerable<FtpDirectoryInfo> EnumerateDirectories()
        {
            // Sorts the internal list in place and returns that list itself rather than a copy.
            m_directories.Sort();
            return m_directories;
        }

        public IEnumerable<FtpFileInfo> EnumerateFiles()
        {
            m_files.Sort();
            return m_files;
        }

        /// <summary>
        /// For a non-FTP URI the as-cast yields null and setting Method throws; that error, like
        /// any other thrown before the request starts, is returned as a faulted task by the outer
        /// catch.
        /// </summary>
        public static Task Download(CancellationToken cancellationToken, string file, string destFile)
        {
            try
            {
                FtpWebRequest request = WebRequest.Create(file) as FtpWebRequest;
                request.Method = WebRequestMethods.Ftp.DownloadFile;

                return request.GetResponseAsync().ContinueWith(x =>
                {
                    // x.Result rethrows the error of a failed request, which faults this
                    // continuation and so the task returned to the caller.
                    Stream ftpResponseStream = x.Result.GetResponseStream();
                    FileStream fs;
                    try
                    {
                        // CreateNew throws if destFile already exists, so an existing file is
                        // never overwritten; the response stream is disposed before the error is
                        // rethrown.
                        fs = new FileStream(destFile, FileMode.CreateNew);
                    }
                    catch (Exception)
                    {
                        ftpResponseStream.Dispose();
                        throw;
                    }
                    // Copies with a 4096-byte buffer. The follow-up disposes both streams and
                    // deletes the partial file if the copy was canceled or failed. It then returns
                    // t, so after Unwrap the caller sees t's own outcome.
                    return ftpResponseStream.CopyToAsync(fs, 4096, cancellationToken).ContinueWith(t =>
                    {
                        fs.Dispose();
                        ftpResponseStream.Dispose();
                        if (t.IsCanceled || t.IsFaulted)
                            File.Delete(destFile);
                        return t;
                    }).Unwrap();
                }, cancellationToken).Unwrap();
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
