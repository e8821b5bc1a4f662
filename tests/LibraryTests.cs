/*
 * Tests the GameBase browser over ODBC and the FTP folder browser, plus their HTTP and FTP
 * downloads, against local Python servers. Each test instance gets its own temporary folder. Serve
 * starts a server process on a free port and records it, so that Dispose can kill it before the
 * folder is deleted. MakeTree fills a folder for serving with files, and MakeGameBase writes a
 * small SQLite database whose connection string the GameBase tests pass to GdbDirectory.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TalvaTec;
using Xunit;

namespace YACE.Tests
{
    // GameBase over ODBC (unixodbc + libsqliteodbc), HTTP and FTP downloads from local python3 servers on 127.0.0.1
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// Each instance gets a new folder named with a GUID, so tests running at the same time
        /// never share files.
        /// </summary>
        readonly string m_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "yace-lib-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly List<Process> m_servers = new List<Process>();

        public void Dispose()
        {
            // InvalidOperationException from a process that can't be killed is ignored, so the
            // remaining servers are still stopped and the folder deleted.
            foreach (Process p in m_servers) { try { p.Kill(); p.WaitForExit(); } catch (InvalidOperationException) { } }
            Directory.Delete(m_dir, true);
        }

        // starts "/usr/bin/python3 -m <module> ..." serving root and returns its port once it accepts connections
        int Serve(string root, string args)
        {
            int port = TestMachine.FreePort();
            // The args template takes the port as {0} and the served folder as {1}.
            var p = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format(args, port, root)) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            m_servers.Add(p);
            // Both redirected streams are read asynchronously so the server never blocks on a full
            // pipe.
            p.BeginErrorReadLine();
            p.BeginOutputReadLine();
            // Polls for a connection up to 100 times, sleeping 100 ms after each failure, about 10
            // seconds before giving up.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", port)) return port; } catch (SocketException) { }
            throw new Exception("server did not start: " + args);
        }

        string MakeTree(params string[] files)
        {
            string root = Directory.CreateDirectory(Path.Combine(m_dir, "srv")).FullName;
            foreach (string f in files)
            {
                string path = Path.Combine(root, f);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Each file gets 20000 bytes whose pattern depends on the name length, so
                // downloads can be compared byte for byte.
                File.WriteAllBytes(path, Enumerable.Range(0, 20000).Select(i => (byte)(i * 7 + f.Length)).ToArray());
            }
            return root;
        }

        string MakeGameBase()
        {
            // The connection string names the SQLite3 ODBC driver and a database file in the test
            // folder.
            string con = "Driver={SQLite3};Database=" + Path.Combine(m_dir, "gb.db");
            using (var conn = new OdbcConnection(con))
            {
                conn.Open();
                // The lookup tables pair ids with names, and Games links each game to a year,
                // cracker, publisher, genre and difficulty, with Genres pointing on to a parent
                // genre. The third game has a NULL file name.
                foreach (string sql in new[] {
                    "CREATE TABLE Years (YE_Id INTEGER, Year INTEGER)", "INSERT INTO Years VALUES (1, 1984), (2, 1985)",
                    "CREATE TABLE Crackers (CR_Id INTEGER, Cracker VARCHAR(255))", "INSERT INTO Crackers VALUES (1, 'Ikari'), (2, 'Triad')",
                    "CREATE TABLE Publishers (PU_Id INTEGER, Publisher VARCHAR(255))", "INSERT INTO Publishers VALUES (1, 'First Star'), (2, 'Firebird')",
                    "CREATE TABLE PGenres (PG_Id INTEGER, ParentGenre VARCHAR(255))", "INSERT INTO PGenres VALUES (1, 'Arcade'), (2, 'Simulator')",
                    "CREATE TABLE Genres (GE_Id INTEGER, PG_Id INTEGER, Genre VARCHAR(255))", "INSERT INTO Genres VALUES (1, 1, 'Maze'), (2, 2, 'Space')",
                    "CREATE TABLE Difficulty (DI_Id INTEGER, Difficulty VARCHAR(255))", "INSERT INTO Difficulty VALUES (1, 'Easy'), (2, 'Hard')",
                    "CREATE TABLE Games (GA_Id INTEGER, Name VARCHAR(255), Filename VARCHAR(255), YE_Id INTEGER, CR_Id INTEGER, PU_Id INTEGER, GE_Id INTEGER, DI_Id INTEGER, Control INTEGER, CCode INTEGER, V_PalNTSC INTEGER)",
                    "INSERT INTO Games VALUES (1, 'Boulder Dash', 'B\\Boulder Dash.zip', 1, 1, 1, 1, 1, 2, 0, 2), (2, 'Elite', 'E\\Elite.zip', 2, 2, 2, 2, 2, 3, 0, 3), (3, 'Bruce Lee', NULL, 1, 2, 2, 1, 2, 0, 0, 1)" })
                    new OdbcCommand(sql, conn).ExecuteNonQuery();
            }
            return con;
        }

        /// <summary>
        /// Lists the display names of the folders found under the given path of criteria and
        /// values.
        /// </summary>
        static string[] Dirs(string con, params string[] path) => new GdbDirectory(new Uri("file:///gb.mdb"), path.ToList(), con).EnumerateDirectories().Select(d => d.DisplayName).ToArray();

        [Fact]
        public void GameBaseBrowsesCriteriaValuesAndGames()
        {
            string con = MakeGameBase();
            Assert.Equal(new[] { "By name", "By genre", "By parent genre", "By publisher", "By year", "By cracker", "By difficulty" }, Dirs(con));
            Assert.Equal(new[] { "1984", "1985" }, Dirs(con, "By year"));
            // Once a year is chosen, By year drops out of the criteria offered next.
            Assert.Equal(new[] { "By name", "By genre", "By parent genre", "By publisher", "By cracker", "By difficulty" }, Dirs(con, "By year", "1984"));
            // Both 1984 games count here, including the one without a file name, and publishers
            // come sorted by name.
            Assert.Equal(new[] { "Firebird", "First Star" }, Dirs(con, "By year", "1984", "By publisher"));
            Assert.Equal(new[] { "Ikari" }, Dirs(con, "By year", "1984", "By publisher", "First Star", "By cracker"));

            // a game without a file name (Bruce Lee) is left out and the rest is still listed
            var games = new GdbDirectory(new Uri("file:///gb.mdb"), new List<string> { "By year", "1984", "By name" }, con).EnumerateFiles().ToList();
            GdbFileInfo g = Assert.Single(games);
            // Control 2 maps to joystick 2 only and V_PalNTSC 2 to PAL only. Category is the
            // parent genre, and the extension is taken from the file name.
            Assert.Equal(new object[] { "Boulder Dash", "B\\Boulder Dash.zip", ".zip", "1984", "First Star", "Ikari", "Arcade", false, true, true, false },
                new object[] { g.Name, g.Filename, g.Extension, g.Year, g.Publisher, g.Cracker, g.Category, g.Joystick1, g.Joystick2, g.PAL, g.NTSC });
            // By name alone lists every game that has a file name, the two of them in name order.
            Assert.Equal(new[] { "Boulder Dash", "Elite" }, new GdbDirectory(null, new List<string> { "By name" }, con).EnumerateFiles().Select(f => f.Name));
            // An unknown value or criterion gives an empty list rather than an error.
            Assert.Empty(Dirs(con, "By genre", "Nothing", "By year"));
            Assert.Empty(Dirs(con, "By colour"));

            // A missing driver surfaces as OdbcException.
            Assert.Throws<OdbcException>(() => Dirs("Driver={NoSuchDriver}", "By year"));
        }

        [Fact]
        public async Task GameBaseDownloadsAGameOverHttp()
        {
            string root = MakeTree("games/B/Boulder Dash.zip");
            int port = Serve(root, "-m http.server {0} --bind 127.0.0.1 --directory {1}");
            string con = MakeGameBase();
            GdbFileInfo game = new GdbDirectory(null, new List<string> { "By name" }, con).EnumerateFiles().First();
            // the URL as FileSelectManager builds it from the GameBase download path and the game's file name
            string url = new Uri(Path.Combine("http://127.0.0.1:" + port + "/games", game.Filename)).AbsoluteUri;
            string dest = Path.Combine(m_dir, "Boulder Dash.zip");
            // The downloaded bytes must equal those of the served file.
            await GdbDirectory.Download(CancellationToken.None, url, dest);
            Assert.Equal(File.ReadAllBytes(Path.Combine(root, "games/B/Boulder Dash.zip")), File.ReadAllBytes(dest));

            // a missing file and an unreachable server fail the task and leave no file
            string missing = Path.Combine(m_dir, "missing.zip");
            var e = await Assert.ThrowsAnyAsync<Exception>(() => GdbDirectory.Download(CancellationToken.None, "http://127.0.0.1:" + port + "/games/none.zip", missing));
            Assert.Contains("404", e.ToString());
            await Assert.ThrowsAnyAsync<Exception>(() => GdbDirectory.Download(CancellationToken.None, "http://127.0.0.1:" + TestMachine.FreePort() + "/a.zip", missing));
            // Neither failure leaves a partial file behind.
            Assert.False(File.Exists(missing));
        }

        [Fact]
        public void FtpListsFoldersAndFiles()
        {
            string root = MakeTree("games/Elite.d64", "games/arcade/Boulder Dash.t64", "games/zork.prg", "games/utils/x.prg");
            int port = Serve(root, "-m pyftpdlib -i 127.0.0.1 -p {0} -d {1}");
            FtpDirectory dir = FtpDirectory.Create("ftp://127.0.0.1:" + port + "/games/");
            // Subfolders and files are listed separately, each in name order; files inside
            // subfolders are not included.
            Assert.Equal(new[] { "arcade", "utils" }, dir.EnumerateDirectories().Select(d => d.Name));
            Assert.Equal(new[] { "Elite.d64", "zork.prg" }, dir.EnumerateFiles().Select(f => f.Name));
            // Create returns the same instance for a URL it has already seen.
            Assert.Same(dir, FtpDirectory.Create("ftp://127.0.0.1:" + port + "/games/"));
            Assert.Equal(new[] { ".t64" }, FtpDirectory.Create("ftp://127.0.0.1:" + port + "/games/arcade/").EnumerateFiles().Select(f => f.Extension));

            // an unreachable server lists its error as the only entry
            FtpDirectory down = FtpDirectory.Create("ftp://127.0.0.1:" + TestMachine.FreePort() + "/");
            // An unreachable server gives no folders and a single file entry that carries the
            // error.
            Assert.Empty(down.EnumerateDirectories());
            Assert.Single(down.EnumerateFiles());
        }

        [Fact]
        public async Task FtpDownloadsAFile()
        {
            string root = MakeTree("games/arcade/Boulder Dash.t64");
            int port = Serve(root, "-m pyftpdlib -i 127.0.0.1 -p {0} -d {1}");
            string dest = Path.Combine(m_dir, "Boulder Dash.t64");
            string url = new Uri("ftp://127.0.0.1:" + port + "/games/arcade/Boulder Dash.t64").AbsoluteUri;
            await FtpDirectory.Download(CancellationToken.None, url, dest);
            Assert.Equal(File.ReadAllBytes(Path.Combine(root, "games/arcade/Boulder Dash.t64")), File.ReadAllBytes(dest));

            string missing = Path.Combine(m_dir, "none.t64");
            // A missing file fails with the server's 550 reply in the exception text.
            Assert.Contains("550", (await Assert.ThrowsAnyAsync<Exception>(() => FtpDirectory.Download(CancellationToken.None, "ftp://127.0.0.1:" + port + "/none.t64", missing))).ToString());
            await Assert.ThrowsAnyAsync<Exception>(() => FtpDirectory.Download(CancellationToken.None, "ftp://127.0.0.1:" + TestMachine.FreePort() + "/x.t64", missing));
            // A string that isn't a URL throws UriFormatException.
            await Assert.ThrowsAsync<UriFormatException>(() => FtpDirectory.Download(CancellationToken.None, "no address", missing));
            Assert.False(File.Exists(missing));
        }
    }
}
