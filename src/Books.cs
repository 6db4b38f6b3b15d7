/*
 * Plain data holder for one chapter: its BID, title and content, passed between BookService and
 * the pages. index.aspx.cs reuses BContent to carry a link.
 */
using System.Data.SqlClient;

namespace Book
{
    public class Books
    {
        private int bid;
        private string btitle;
        private string bcontent;

        public int BID
        {
            get { return bid; }
            set { bid = value; }
        }
        public string Btitle
        {
            get { return btitle; }
            set { btitle = value; }
        }
        public string BContent
        {
            get { return bcontent; }
            set { bcontent = value; }
        }
    }
}
