/*
 * Presents a game database, reached over ODBC, as a tree of folders, and downloads files over
 * HTTP. A folder path alternates between the name of a criterion, such as genre, year or
 * publisher, and a value for it. A static tree of criterion nodes, built once, sets which criteria
 * may follow which. The constructor walks a path down that tree and turns each value into a
 * parameterized WHERE condition. It then lists the criteria that may come next, or the distinct
 * values of the current criterion, or, at the by-name level, the matching games as file entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Odbc;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TalvaTec
{
    /// <summary>
    /// A folder entry whose Criterial holds the criterion's enum name for a criterion folder and is
    /// empty for a value folder.
    /// </summary>
    public class GdbDirectoryInfo
    {
        public GdbDirectoryInfo(string name, string criterial)
        {
            DisplayName = name;
            Criterial = criterial;
        }

        public override string ToString()
        {
            return String.Format("{0} [{1}]", DisplayName, Criterial);
        }

        public string DisplayName { get; private set; }
        public string Criterial { get; private set; }
    }

    public class GdbFileInfo
    {
        public GdbFileInfo(string name, string filename, string year, string publisher, string cracker, string category, int controlMask, int palNtscMask)
        {
            Name = name;
            Filename = filename;
            Year = year;
            Publisher = publisher;
            Cracker = cracker;
            Category = category;
            // Bit 0 of controlMask sets Joystick1 and bit 1 sets Joystick2. In palNtscMask, bit 0
            // sets NTSC and bit 1 sets PAL, so 3 sets both and 0 sets neither.
            Joystick1 = ((controlMask & 1) != 0);
            Joystick2 = ((controlMask & 2) != 0);
            NTSC = ((palNtscMask & 1) != 0);
            PAL = ((palNtscMask & 2) != 0);
        }

        public override string ToString()
        {
            return Name;
        }

        public string Name { get; private set; }
        public string Filename { get; private set; }
        public string Year { get; private set; }
        public string Publisher { get; private set; }
        public string Cracker { get; private set; }
        public string Category { get; private set; }
        public bool Joystick1 { get; private set; }
        public bool Joystick2 { get; private set; }
        public bool NTSC { get; private set; }
        public bool PAL { get; private set; }

        public string Extension { get { return Path.GetExtension(Filename); } }
    }

    public class GdbDirectory
    {
        /// <summary>
        /// Root only marks the top of the tree; ByName is the level where games are listed, and it
        /// ends a branch.
        /// </summary>
        private enum OrderCriteria
        {
            Root = 0,
            ByName,
            ByGenre,
            ByParentGenre,
            ByPublisher,
            ByYear,
            ByDifficulty,
            ByCracker
        }

        private class OrderCriteriaElement
        {
            private OrderCriteria m_orderCiteria;
            private OrderCriteriaElement m_parentOrderCriteriaElement;
            private List<OrderCriteriaElement> m_childOrderCriteriaElements = new List<OrderCriteriaElement>();

            /// <summary>
            /// The order of this array, not the enum order, sets the order of child folders, so
            /// ByCracker is listed before ByDifficulty.
            /// </summary>
            private static OrderCriteria[] s_allOrderCriterias = new OrderCriteria[] { 
                OrderCriteria.Root, 
                OrderCriteria.ByName, 
                OrderCriteria.ByGenre,
                OrderCriteria.ByParentGenre,
                OrderCriteria.ByPublisher,
                OrderCriteria.ByYear,
                OrderCriteria.ByCracker,
                OrderCriteria.ByDifficulty
            };

            /// <summary>
            /// Builds the whole subtree at once. A node gets one child for each criterion that is
            /// neither itself nor an ancestor, and ByName nodes get none. Root gets seven children,
            /// each of those gets six, and so on. So every sequence of distinct non-name criteria
            /// is a path, and each node on it also has a ByName leaf, which makes 3914 nodes in the
            /// static tree.
            /// </summary>
            public OrderCriteriaElement(OrderCriteriaElement parentOrderCiteriaElement, OrderCriteria orderCiteria)
            {
                m_orderCiteria = orderCiteria;
                m_parentOrderCriteriaElement = parentOrderCiteriaElement;

                if (m_orderCiteria != OrderCriteria.ByName)
                {
                    foreach (OrderCriteria criteria in s_allOrderCriterias)
                    {
                        if ((criteria != orderCiteria) && 
                            !IsParent(m_parentOrderCriteriaElement, criteria)
                            )
                            m_childOrderCriteriaElements.Add(new OrderCriteriaElement(this, criteria));
                    }
                }
            }

            /// <summary>
            /// Walks up the parent chain from the given node; null means the top was passed without
            /// a match.
            /// </summary>
            private bool IsParent(OrderCriteriaElement orderCiteriaElement, OrderCriteria criteria)
            {
                if (orderCiteriaElement == null)
                    return false;
                if (orderCiteriaElement.m_orderCiteria == criteria)
                    return true;
                return IsParent(orderCiteriaElement.m_parentOrderCriteriaElement, criteria);
            }

            public string DisplayName
            {
                get { return ToString(m_orderCiteria); }
            }

            /// <summary>
            /// This text is both the folder name shown and the key that Find matches path parts
            /// against. Root uses a fixed string because it is never anyone's child.
            /// </summary>
            public static string ToString(OrderCriteria c)
            {

                switch (c)
                {
                    case OrderCriteria.Root:
                        return "Root";
                    case OrderCriteria.ByCracker:
                        return Properties.Resources.ByCracker;
                    case OrderCriteria.ByDifficulty:
                        return Properties.Resources.ByDifficulty;
                    case OrderCriteria.ByGenre:
                        return Properties.Resources.ByGenre;
                    case OrderCriteria.ByName:
                        return Properties.Resources.ByName;
                    case OrderCriteria.ByParentGenre:
                        return Properties.Resources.ByParentGenre;
                    case OrderCriteria.ByPublisher:
                        return Properties.Resources.ByPublisher;
                    case OrderCriteria.ByYear:
                        return Properties.Resources.ByYear;
                    default:
                        return "Unknown";
                }
            }

            /// <summary>
            /// Condition template for a value under this criterion; the constructor fills {0} with
            /// the ODBC positional placeholder "?". For Root the condition is always true.
            /// </summary>
            public string GetSqlFormat()
            {
                switch (m_orderCiteria)
                {
                    case OrderCriteria.Root:
                        return "(0=0)";
                    case OrderCriteria.ByCracker:
                        return "(Crackers.Cracker = {0})";
                    case OrderCriteria.ByDifficulty:
                        return "(Difficulty.Difficulty = {0})";
                    case OrderCriteria.ByGenre:
                        return "(Genres.Genre = {0})";
                    case OrderCriteria.ByName:
                        return "(Name = {0})";
                    case OrderCriteria.ByParentGenre:
                        return "(PGenres.ParentGenre = {0})";
                    case OrderCriteria.ByPublisher:
                        return "(Publishers.Publisher = {0})";
                    case OrderCriteria.ByYear:
                        return "(Years.Year = {0})";
                    default:
                        return "0=0";
                }
            }

            /// <summary>
            /// Each query joins all the tables, so conditions from any ancestor criterion can be
            /// applied. The table of the listed criterion is INNER JOINed, so only games that have
            /// a value for it count; the other tables are RIGHT JOINed, so games lacking them stay
            /// in. ByGenre and ByParentGenre inner-join both genre tables, and ByName right-joins
            /// every table.
            /// </summary>
            public string GetSqlQuery(string sqlWhere)
            {
                switch (m_orderCiteria)
                {
                    case OrderCriteria.Root:
                        return "";
                    case OrderCriteria.ByCracker:
                        return String.Format(
                            "SELECT DISTINCT Crackers.Cracker "
                            + "FROM Crackers INNER JOIN (Publishers RIGHT JOIN (Years RIGHT JOIN (PGenres RIGHT JOIN (Genres RIGHT JOIN (Difficulty RIGHT JOIN Games ON Difficulty.DI_Id = Games.DI_Id) ON Genres.GE_Id = Games.GE_Id) ON PGenres.PG_Id = Genres.PG_Id) ON Years.YE_Id = Games.YE_Id) ON Publishers.PU_Id = Games.PU_Id) ON Crackers.CR_Id = Games.CR_Id "
                            + "WHERE ({0}) "
                            + "ORDER BY Crackers.Cracker;",
                            sqlWhere);
                    case OrderCriteria.ByDifficulty:
                        return String.Format(
                            "SELECT DISTINCT Difficulty.Difficulty "
                            + "FROM Crackers RIGHT JOIN (Publishers RIGHT JOIN (Years RIGHT JOIN (PGenres RIGHT JOIN (Genres RIGHT JOIN (Difficulty INNER JOIN Games ON Difficulty.DI_Id = Games.DI_Id) ON Genres.GE_Id = Games.GE_Id) ON PGenres.PG_Id = Genres.PG_Id) ON Years.YE_Id = Games.YE_Id) ON Publishers.PU_Id = Games.PU_Id) ON Crackers.CR_Id = Games.CR_Id "
                            + "WHERE ({0}) "
                            + "ORDER BY Difficulty.Difficulty;",
                            sqlWhere);
                    case OrderCriteria.ByGenre:
                        return String.Format(
                            "SELECT DISTINCT Genres.Genre "
                            + "FROM Crackers RIGHT JOIN (Publishers RIGHT JOIN (Years RIGHT JOIN (PGenres INNER JOIN (Genres INNER JOIN (Difficulty RIGHT JOIN Games ON Difficulty.DI_Id = Games.DI_Id) ON Genres.GE_Id = Games.GE_Id) ON PGenres.PG_Id = Genres.PG_Id) ON Years.YE_Id = Games.YE_Id) ON Publishers.PU_Id = Games.PU_Id) ON Crackers.CR_Id = Games.CR_Id "
                            + "WHERE ({0}) "
                            + "ORDER BY Genres.Genre;",
                            sqlWhere);
                    case OrderCriteria.ByParentGenre:
                        return String.Format(
                            "SELECT DISTINCT PGenres.ParentGenre "
                            + "FROM Crackers RIGHT JOIN (Publishers RIGHT JOIN (Years RIGHT JOIN (PGenres INNER JOIN (Genres INNER JOIN (Difficulty RIGHT JOIN Games ON Difficulty.DI_Id = Games.DI_Id) ON Genres.GE_Id = Games.GE_Id) ON PGenres.PG_Id = Genres.PG_Id) ON Years.YE_Id = Games.YE_Id) ON Publishers.PU_Id = Games.PU_Id) ON Crackers.CR_Id = Games.CR_Id "
                            + "WHERE ({0}) "
                            + "ORDER BY PGenres.ParentGenre;",
                            sqlWhere);
                    case OrderCriteria.ByPublisher:
                        return String.Format(
                            "SELECT DISTINCT Publishers.Publisher "
                            + "FROM Crackers RIGHT JOIN (Publishers INNER JOIN (Years RIGHT JOIN (PGenres RIGHT JOIN (Genres RIGHT JOIN (Difficulty RIGHT JOIN Games ON Difficulty.DI_Id = Games.DI_Id) ON Genres.GE_Id = Games.GE_Id) ON PGenres.PG_Id = Genres.PG_Id) ON Years.YE_Id = Games.YE_Id) ON Publishers.PU_Id = Games.PU_Id) ON Crackers.CR_Id = Games.CR_Id "
                            + "WHERE ({0}) "
                            + "ORDER BY Publishers.Publisher;",
                            sqlWhere);
                    case OrderCriteria.ByYear:
                        return String.Format(
                            "SELECT DISTINCT Years.Year "
                            + "FROM Crackers RIGHT JOIN (Publishers RIGHT JOIN (Years INNER JOIN (PGenres RIGHT JOIN (Genres RIGHT JOIN (Difficulty RIGHT JOIN Games ON Difficulty.DI_Id = Games.DI_Id) ON Genres.GE_Id = Games.GE_Id) ON PGenres.PG_Id = Genres.PG_Id) ON Years.YE_Id = Games.YE_Id) ON Publishers.PU_Id = Games.PU_Id) ON Crackers.CR_Id = Games.CR_Id "
                            + "WHERE ({0}) "
                            + "ORDER BY Years.Year;",
                            sqlWhere);
                    case OrderCriteria.ByName:
                        return String.Format(
                            "SELECT DISTINCT Games.GA_Id, Games.Name, Games.Filename, Years.Year, Crackers.Cracker, Publishers.Publisher, Games.Control, Games.CCode, Games.V_PalNTSC, PGenres.ParentGenre "
                            + "FROM Crackers RIGHT JOIN (Publishers RIGHT JOIN (Years RIGHT JOIN (PGenres RIGHT JOIN (Genres RIGHT JOIN (Difficulty RIGHT JOIN Games ON Difficulty.DI_Id = Games.DI_Id) ON Genres.GE_Id = Games.GE_Id) ON PGenres.PG_Id = Genres.PG_Id) ON Years.YE_Id = Games.YE_Id) ON Publishers.PU_Id = Games.PU_Id) ON Crackers.CR_Id = Games.CR_Id "
                            + "WHERE ({0}) "
                            + "ORDER BY Games.Name;",
                            sqlWhere);
                    default:
                        return "0=0";
                }
            }

            public override string ToString()
            {
                return String.Format("[{0}]:{1}", m_parentOrderCriteriaElement, m_orderCiteria);
            }

            public OrderCriteria Criteria { get { return m_orderCiteria; } }

            /// <summary>
            /// Looks only at direct children, comparing display names ordinally while ignoring
            /// case, and returns null when none matches.
            /// </summary>
            public OrderCriteriaElement Find(string pathPart)
            {
                foreach (OrderCriteriaElement child in m_childOrderCriteriaElements)
                {
                    if (child.DisplayName.Equals(pathPart, StringComparison.OrdinalIgnoreCase))
                        return child;
                }
                return null;
            }

            public IEnumerable<OrderCriteriaElement> Children
            {
                get { return m_childOrderCriteriaElements; }
            }
        }

        /// <summary>
        /// Never changed after the static constructor builds it; each GdbDirectory walks it from
        /// the top.
        /// </summary>
        private static OrderCriteriaElement s_rootOrderCriteriaElement;

        static GdbDirectory()
        {
            s_rootOrderCriteriaElement = new OrderCriteriaElement(null, OrderCriteria.Root);
        } 

        private List<GdbDirectoryInfo> m_directories = new List<GdbDirectoryInfo>();
        private List<GdbFileInfo> m_files = new List<GdbFileInfo>();

        /// <summary>
        /// relativePath alternates criterion folder names and values, starting with a criterion.
        /// Take [Y, "1985", N], where Y and N are the display names of ByYear and ByName: Y moves
        /// to the ByYear node, "1985" adds " AND (Years.Year = ?)" with the int 1985, and N reaches
        /// ByName and stops, so the games of 1985 are queried. With [Y, "1985"], the children of
        /// the ByYear node are listed instead, and an empty path lists the root's children.
        /// </summary>
        public GdbDirectory(Uri pathDb, List<string> relativePath, string gamebaseConnection)
        {
            bool folderFile = false;
            OrderCriteriaElement element = s_rootOrderCriteriaElement;
            StringBuilder sqlWhere = new StringBuilder();
            List<object> sqlParameters = new List<object>();
            sqlWhere.Append("(1=1)");
            foreach (string pathPart in relativePath)
            {
                // True while the current part names a criterion, and false while it is a value for
                // the criterion just found.
                folderFile = !folderFile;
                if (folderFile)
                {
                    element = element.Find(pathPart);
                    // An unknown criterion name leaves both lists empty and never opens the
                    // database.
                    if (element == null)
                        return;
                    // Any path parts after the by-name folder are ignored.
                    if (element.Criteria == OrderCriteria.ByName)
                        break;
                }
                else
                {
                    sqlWhere.Append(" AND ");
                    // Only the "?" placeholder goes into the SQL text; the value itself is bound
                    // as a parameter.
                    sqlWhere.AppendFormat(element.GetSqlFormat(), "?");
                    int year;
                    // Year values that parse as integers are bound as int, and all other values as
                    // strings.
                    if (element.Criteria == OrderCriteria.ByYear && int.TryParse(pathPart, out year))
                        sqlParameters.Add(year);
                    else
                        sqlParameters.Add(pathPart);
                }
            }
            // A path that ends on a criterion queries the database; a path that ends on a value,
            // or an empty path, lists the criteria that may follow.
            if (folderFile)
            {
                // here we need to find relative files
                using (OdbcConnection conn = new OdbcConnection(gamebaseConnection))
                {
                    conn.Open();
                    using OdbcCommand comm = new OdbcCommand(element.GetSqlQuery(sqlWhere.ToString()), conn);
                    // ODBC binds "?" by position, so the parameters must be added in the same
                    // order as their placeholders were appended; their names do not matter.
                    for (int i = 0; i < sqlParameters.Count; i++)
                        comm.Parameters.AddWithValue("@p" + i, sqlParameters[i]);

                    if (element.Criteria == OrderCriteria.ByName)
                    {
                        using (OdbcDataReader rdr = comm.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                // Column 1 is Games.Name and is used as the display name. Rows
                                // whose Filename in column 2 is null or blank are skipped.
                                // Publisher comes from column 5, cracker from column 4, and
                                // category from ParentGenre in column 9.
                                string filename = rdr.GetString(1);
                                if (!rdr.IsDBNull(2) && !String.IsNullOrWhiteSpace(rdr.GetString(2)))
                                    m_files.Add(new GdbFileInfo(
                                        filename,
                                        rdr.GetString(2),
                                        rdr.GetString(3),
                                        rdr.GetString(5),
                                        rdr.GetString(4),
                                        rdr.GetString(9),
                                        rdr.GetInt32(6),
                                        rdr.GetInt32(8)
                                        ));
                            }
                        }
                    }
                    else
                    {
                        using (OdbcDataReader rdr = comm.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                // Column 0 is the only DISTINCT column of a criterion query; a
                                // blank value gets no folder.
                                string dirName = rdr.GetString(0);
                                if (!String.IsNullOrWhiteSpace(dirName))
                                    m_directories.Add(new GdbDirectoryInfo(dirName, ""));
                            }
                        }
                    }
                    conn.Close();
                }
            }
            else
            {
                foreach (OrderCriteriaElement child in element.Children)
                {
                    // A criterion folder carries the enum name, such as "ByYear", in Criterial
                    // next to its resource display name.
                    m_directories.Add(new GdbDirectoryInfo(child.DisplayName, child.Criteria.ToString()));
                }
            }
        }

        /// <summary>
        /// Entries keep the order given by the query's ORDER BY or by the criteria array; no
        /// sorting is done here.
        /// </summary>
        public IEnumerable<GdbDirectoryInfo> EnumerateDirectories()
        {
            return m_directories;
        }

        public IEnumerable<GdbFileInfo> EnumerateFiles()
        {
            return m_files;
        }

        /// <summary>
        /// Works the same way as the FTP download, but with an HTTP GET. Errors thrown before the
        /// request starts, including the null from the as-cast on a non-HTTP URI, come back as a
        /// faulted task. An existing destFile fails the task and is left as it is. A canceled or
        /// failed copy deletes the partial file, and the returned task carries the copy's outcome.
        /// </summary>
        public static Task Download(CancellationToken cancellationToken, string file, string destFile)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(file) as HttpWebRequest;
                request.Method = WebRequestMethods.Http.Get;
                return request.GetResponseAsync().ContinueWith(x =>
                {
                    Stream httpResponseStream = x.Result.GetResponseStream();
                    FileStream fs;
                    try
                    {
                        fs = new FileStream(destFile, FileMode.CreateNew);
                    }
                    catch (Exception)
                    {
                        httpResponseStream.Dispose();
                        throw;
                    }
                    return httpResponseStream.CopyToAsync(fs, 4096, cancellationToken).ContinueWith(t =>
                    {
                        fs.Dispose();
                        httpResponseStream.Dispose();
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
