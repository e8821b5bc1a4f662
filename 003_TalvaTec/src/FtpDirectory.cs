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
        private static List<FtpDirectory> s_ftpDirectoryCache = new List<FtpDirectory>();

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
                FtpWebRequest r1 = WebRequest.Create(path) as FtpWebRequest;
                r1.Method = WebRequestMethods.Ftp.ListDirectory;
                using FtpWebResponse ftpResponseList = (FtpWebResponse)r1.GetResponse();
                Stream responseStreamList = ftpResponseList.GetResponseStream();
                StreamReader readerList = new StreamReader(responseStreamList);
                while (!readerList.EndOfStream)
                {
                    string s = readerList.ReadLine();
                    allNames.Add(" " + s);
                }
                readerList.Close();
                responseStreamList.Close();

                FtpWebRequest r2 = WebRequest.Create(path) as FtpWebRequest;
                r2.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                using FtpWebResponse ftpResponseDetails = (FtpWebResponse)r2.GetResponse();
                Stream responseStreamDetails = ftpResponseDetails.GetResponseStream();
                StreamReader readerDetails = new StreamReader(responseStreamDetails);
                while (!readerDetails.EndOfStream)
                {
                    string s = readerDetails.ReadLine();
                    for (int i = 0; i < allNames.Count; i++)
                    {
                        string sStr = allNames[i];
                        int idx = s.LastIndexOf(sStr);
                        if ((idx > 10) && (s.Substring(idx) == sStr))
                        {
                            if (s[0] == 'd')
                            {
                                m_directories.Add(new FtpDirectoryInfo(sStr.Substring(1)));
                            }
                            else
                            {
                                m_files.Add(new FtpFileInfo(sStr.Substring(1)));
                            }
                            allNames.RemoveAt(i);
                            break;
                        }
                    }
                }
                readerDetails.Close();
                responseStreamDetails.Close();

                s_ftpDirectoryCache.Add(this);
                if (s_ftpDirectoryCache.Count > 100)
                    s_ftpDirectoryCache.RemoveAt(0);
            }
            catch (Exception ex)
            {
                m_files.Add(new FtpFileInfo(ex.Message));
            }
        }

        public string Path { get; private set; }

        public IEnumerable<FtpDirectoryInfo> EnumerateDirectories()
        {
            m_directories.Sort();
            return m_directories;
        }

        public IEnumerable<FtpFileInfo> EnumerateFiles()
        {
            m_files.Sort();
            return m_files;
        }

        public static Task Download(CancellationToken c, string file, string destFile)
        {
            try
            {
                FtpWebRequest r = WebRequest.Create(file) as FtpWebRequest;
                r.Method = WebRequestMethods.Ftp.DownloadFile;

                return r.GetResponseAsync().ContinueWith(x =>
                {
                    Stream ftpResponseStream = x.Result.GetResponseStream();
                    FileStream fs;
                    try
                    {
                        fs = new FileStream(destFile, FileMode.CreateNew);
                    }
                    catch (Exception)
                    {
                        ftpResponseStream.Dispose();
                        throw;
                    }
                    return ftpResponseStream.CopyToAsync(fs, 4096, c).ContinueWith(t =>
                    {
                        fs.Dispose();
                        ftpResponseStream.Dispose();
                        if (t.IsCanceled || t.IsFaulted)
                            File.Delete(destFile);
                        return t;
                    }).Unwrap();
                }, c).Unwrap();
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
