/*
 * Data access for the BookRead table, which holds one row per chapter with an identity BID, a
 * title and content. add and update build parameterized commands on a new SqlConnection from the
 * ConnectionString app setting and run them through AdoBase. The other queries build their SQL
 * text by concatenation and run through SqlHelper. Listing, previous and next all follow BID
 * order, so BID also serves as the chapter sequence.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Book
{
    public class BookService
    {
        /// <summary>
        /// SQL语句-创建表
        /// </summary>
        public static void SQL()
        {
            // Creates BookRead with an identity BID starting at 1 with step 1 as the clustered
            // primary key. If the table already exists, SQL Server raises an error, which is not
            // caught here.
            string sql = "CREATE TABLE [dbo].[BookRead]([BID] [int] IDENTITY(1,1) NOT NULL,[Btitle] [text] NOT NULL,[Bcontent] [text] NOT NULL, CONSTRAINT [PK_BookRead] PRIMARY KEY CLUSTERED ([BID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
            SQLADD(sql);
        }

        /// <summary>
        /// 添加SQL
        /// </summary>
        /// <param name="sql"></param>
        public static int SQLADD(string sql)
        {
            return SqlHelper.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 添加章节
        /// </summary>
        public static int add(Books bk)
        {
            string sql = "insert into dbo.BookRead(Btitle, Bcontent) values(@Btitle,@Bcontent)";
            // A null title or content becomes an empty string, because both columns are NOT NULL.
            DbParameter[] parms = { new SqlParameter("@Btitle", bk.Btitle ?? ""), new SqlParameter("@Bcontent", bk.BContent ?? "") };
            // The using block disposes the connection that AdoBase opened once the affected row
            // count has been taken.
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                return AdoBase.ExecuteNoneQuery(sql, CommandType.Text, parms, conn, null);
            }
        }

        /// <summary>
        /// 修改章节
        /// </summary>
        public static int update(Books bk)
        {
            string sql = "update dbo.BookRead set Btitle=@Btitle,Bcontent=@Bcontent where BID=@BID";
            // Returns the affected row count, which is 0 when no row has that BID.
            DbParameter[] parms = { new SqlParameter("@Btitle", bk.Btitle ?? ""), new SqlParameter("@Bcontent", bk.BContent ?? ""), new SqlParameter("@BID", bk.BID) };
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                return AdoBase.ExecuteNoneQuery(sql, CommandType.Text, parms, conn, null);
            }
        }

        /// <summary>
        /// 删除章节
        /// </summary>
        public static int delete(int BID)
        {
            string sql = "delete dbo.BookRead where BID="+BID;
            return SqlHelper.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 上一章ID
        /// </summary>
        public static int SID(int BID)
        {
            int b = 0;
            // MAX over no rows gives NULL, and Convert.ToInt32 throws on DBNull; the exception is
            // caught and b stays 0. For example, with rows 2, 5 and 9, BID 5 gives 2 and BID 2
            // gives 0.
            string sql = "select max(BID) from dbo.BookRead  where  BID<" + BID;
            try
            {
                b = Convert.ToInt32(SqlHelper.ExecuteScalar(sql));
            }
            catch (System.Exception)
            {
            }
            return b;
        }

        /// <summary>
        /// 下一章ID
        /// </summary>
        public static int XID(int BID)
        {
            int b = 0;
            // This mirrors SID: with rows 2, 5 and 9, BID 5 gives 9 and BID 9 gives 0.
            string sql = "select min(BID) from dbo.BookRead  where  BID>" + BID;
            try
            {
                b=Convert.ToInt32(SqlHelper.ExecuteScalar(sql));
            }
            catch (System.Exception)
            {   
            }
            return b;
        }

        /// <summary>
        /// 查询整本书
        /// </summary>
        public static IList<Books> selete(string s)
        {
            IList<Books> list = new List<Books>();
            // s is appended after the ORDER BY column, so "" sorts ascending and "desc" sorts
            // descending.
            string sql = "select * from dbo.BookRead order by BID " + s;
            DataTable dt = SqlHelper.ExecuteDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                // DataRow column lookup is case-insensitive, so "BContent" matches the Bcontent
                // column.
                Books b = new Books()
                {
                    BID = Convert.ToInt32(dr["BID"]),
                    Btitle = Convert.ToString(dr["Btitle"]),
                    BContent = Convert.ToString(dr["BContent"])
                };
                list.Add(b);
            }
            return list;
        }

        /// <summary>
        /// 查询某章节
        /// </summary>
        public static Books selete(int BID)
        {
            Books b = null;
            string sql = "select * from dbo.BookRead where BID="+BID;
            var reader = SqlHelper.ExecuteReader(sql);
            // Only the first row is read; BID is the primary key, so at most one row matches. The
            // method returns null when none does.
            if (reader.Read())
            {
                b = new Books()
                {
                    BID = Convert.ToInt32(reader["BID"]),
                    Btitle = Convert.ToString(reader["Btitle"]),
                    BContent = Convert.ToString(reader["BContent"])
                };
            }
            reader.Close();
            return b;
        }
    }
}
