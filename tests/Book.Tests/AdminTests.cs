/*
 * Drives the admin pages the way the owner does and checks both the page each step lands on and
 * the Rss.xml file the site writes. LogIn and Add post the login form and the chapter form, and
 * Row scrapes a chapter's BID and its edit and delete postback targets from the Main page. All
 * tests share one Site fixture and its database, so each chapter title carries a random suffix.
 * This keeps rows added by other tests from matching.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Book.Tests
{
    /// <summary>Jobs 3 to 8: admin/index.aspx and admin/Main.aspx.</summary>
    [Collection("site")]
    public class AdminTests
    {
        /// <summary>
        /// This is the one fixture instance shared by every class in the "site" collection, so rows
        /// from other tests are present too.
        /// </summary>
        readonly Site site;

        public AdminTests(Site site)
        {
            this.site = site;
        }

        public static Page LogIn(Browser browser, string password = "pw-123")
        {
            // These credentials match the owner account that the Site fixture set through
            // Default.aspx.
            return browser.Submit(browser.Get("admin/index.aspx"), "btndl", "txtName", "owner", "txtPass", password);
        }

        public static Page Add(Browser browser, Page main, string title, string content)
        {
            return browser.Submit(main, "btnadd", "txtBookTitle", title, "editor_id", content);
        }

        /// <summary>The chapter's row in GridView_Book: its BID, then the targets of its "ed" and "del" links.</summary>
        public static Match Row(Page main, string title)
        {
            // Group 1 is the BID cell and group 2 is the first __doPostBack target in the row,
            // used as the edit link. Group 3 is the next target, used as delete. Singleline lets
            // .*? cross line breaks, and &#39; is the quote as the page encodes it.
            return Regex.Match(main.Html, "<td>(\\d+)</td><td>" + Regex.Escape(title) + "</td><td>\\s*<a href=\"javascript:__doPostBack\\(&#39;([^&]+)&#39;.*?__doPostBack\\(&#39;([^&]+)&#39;", RegexOptions.Singleline);
        }

        [Fact]
        public void LoginLetsOnlyTheConfiguredOwnerIntoMain()
        {
            Assert.EndsWith("/admin/Main.aspx", LogIn(new Browser()).Url);
            Assert.EndsWith("/admin/index.aspx", LogIn(new Browser(), "wrong").Url);
            // A browser that has not logged in is sent from Main.aspx back to the contents page.
            Assert.Equal(Site.Root + "index.aspx", new Browser().Get("admin/Main.aspx").Url);

            // A visitor who posts the owner's form back is turned away too, and adds nothing.
            var owner = new Browser();
            // Taking the first 6 hex digits of a Guid gives each run its own title.
            string title = "外人" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The form comes from the owner's session, but it is posted from a new Browser without
            // the owner's cookie, so only the session is missing.
            Assert.Equal(Site.Root + "index.aspx", Add(new Browser(), LogIn(owner), title, "<p>外</p>").Url);
            // The owner's fresh list is checked to show that the rejected post inserted nothing.
            Assert.False(Row(owner.Get("admin/Main.aspx"), title).Success);
        }

        [Fact]
        public void AddedChapterIsListedAndWrittenIntoRss()
        {
            var owner = new Browser();
            string title = "添加的章节" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Page main = Add(owner, LogIn(owner), title, "<p>第<b>一</b>段</p>");
            Assert.EndsWith("/admin/Main.aspx", main.Url);
            Assert.True(Row(main, title).Success);
            // Adding a chapter rewrites Rss.xml, so the new title appears there at once.
            Assert.Contains("<title>" + title + "</title>", site.Read("Rss.xml"));
        }

        [Fact]
        public void EditLoadsTheChapterAndSavesOnlyThatRow()
        {
            var owner = new Browser();
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Two chapters are added so the test can show that saving the edit leaves the second
            // one untouched.
            Page main = Add(owner, Add(owner, LogIn(owner), "待改" + suffix, "<p>旧</p>"), "不改" + suffix, "<p>原样</p>");
            Match row = Row(main, "待改" + suffix);

            Page form = owner.Click(main, row.Groups[2].Value);
            Assert.Contains("value=\"修改章节\"", form.Html);
            Assert.Contains("value=\"待改" + suffix + "\"", form.Html);
            Assert.Contains("<p>旧</p>", form.Text);
            // The hidden BIDs field carries the row's ID, which is what makes the save an update.
            Assert.Matches("name=\"BIDs\"[^>]*value=\"" + row.Groups[1].Value + "\"", form.Html);

            main = owner.Submit(form, "btnadd", "txtBookTitle", "已改" + suffix, "editor_id", "<p>新</p>");
            // The same BID under the new title shows the row was changed in place, not inserted
            // again.
            Assert.Equal(row.Groups[1].Value, Row(main, "已改" + suffix).Groups[1].Value);
            Assert.False(Row(main, "待改" + suffix).Success);
            Assert.True(Row(main, "不改" + suffix).Success);
            Assert.Contains("<title>已改" + suffix + "</title>", site.Read("Rss.xml"));
        }

        [Fact]
        public void DeleteRemovesTheRow()
        {
            var owner = new Browser();
            string title = "要删" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Page main = Add(owner, LogIn(owner), title, "<p>删</p>");
            // Group 3 is the delete link's postback target.
            main = owner.Click(main, Row(main, title).Groups[3].Value);
            Assert.EndsWith("/admin/Main.aspx", main.Url);
            Assert.False(Row(main, title).Success);
        }

        [Fact]
        public void PublishRssWritesOneChannelAndAnItemPerChapterWithTheFirstHundredCharacters()
        {
            var owner = new Browser();
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Four characters repeated 40 times give 160 characters, or 167 with the p tags. The
            // RSS description must keep only the first 100, which are "<p>" followed by 97
            // characters.
            string longContent = "<p>" + string.Concat(Enumerable.Repeat("雪落无声", 40)) + "</p>";
            Page main = Add(owner, Add(owner, LogIn(owner), "长" + suffix, longContent), "短" + suffix, "<p>短</p>");
            main = owner.Submit(main, "btnRss");

            var rss = XDocument.Parse(site.Read("Rss.xml"));
            XElement channel = rss.Root.Elements("channel").Single();
            Assert.StartsWith("雪中行 - 林中客", (string)channel.Element("title"));
            Assert.Equal("http://127.0.0.1", (string)channel.Element("link"));
            Assert.Equal("一本关于雪的书", (string)channel.Element("description"));
            // Each listed chapter has exactly one <td>number</td> cell on Main, so the item count
            // must equal the chapter count.
            Assert.Equal(Regex.Matches(main.Html, "<td>\\d+</td>").Count, channel.Elements("item").Count());

            XElement item = channel.Elements("item").Single(i => (string)i.Element("title") == "长" + suffix);
            Assert.Equal(longContent.Substring(0, 100), (string)item.Element("description"));
            Assert.Equal("http://127.0.0.1/book/" + Row(main, "长" + suffix).Groups[1].Value + ".html", (string)item.Element("link"));
            Assert.Equal("林中客", (string)item.Element("author"));
            Assert.NotEmpty((string)item.Element("pubDate"));
            // Content shorter than 100 characters is written to the description whole.
            Assert.Equal("<p>短</p>", (string)channel.Elements("item").Single(i => (string)i.Element("title") == "短" + suffix).Element("description"));
        }
    }
}
