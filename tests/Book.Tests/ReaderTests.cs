/*
 * Checks the reader-facing pages: the contents page built from the RSS items, chapter pages with
 * their neighbour links and the /Book/N.html paths, error alerts for bad BIDs, and the header and
 * footer that show the book settings. Chapters are added through AdminTests' helpers as the owner.
 * Each page is then read with a new Browser that has not logged in.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Book.Tests
{
    /// <summary>Jobs 9 to 13: index.aspx, Book.aspx, the header and footer controls, and /Book/N.html (WebSystemWJT is True here).</summary>
    [Collection("site")]
    public class ReaderTests
    {
        /// <summary>Adds chapters in order through admin/Main.aspx (which writes Rss.xml again) and returns their BIDs.</summary>
        static string[] AddChapters(params string[] titles)
        {
            var owner = new Browser();
            Page main = AdminTests.LogIn(owner);
            foreach (string title in titles) main = AdminTests.Add(owner, main, title, "<p>" + title + "的<b>正文</b></p>");
            // BIDs are read from the Main page returned by the last add, which lists every
            // chapter.
            return titles.Select(t => AdminTests.Row(main, t).Groups[1].Value).ToArray();
        }

        static string Link(Page page, string id)
        {
            // This gives the href of the element with the given id, or an empty string when there
            // is no such element.
            return Regex.Match(page.Html, "id=\"" + id + "\" href=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>index.aspx and a new chapter's Book.aspx, the pages that carry the header and the footer.</summary>
        static string[] ReaderPages(string title)
        {
            // Only the first BID is needed; a 4-digit suffix keeps the title unique.
            string bid = AddChapters(title + Guid.NewGuid().ToString("N").Substring(0, 4))[0];
            return new[] { new Browser().Get("index.aspx").Html, new Browser().Get("Book.aspx?BID=" + bid).Html };
        }

        [Fact]
        public void TableOfContentsListsRssItemsWithTitlesCutBySub()
        {
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 4);
            // The title has 19 characters: "第", 4 suffix characters, "章", a space and 12 more.
            // That is over the 14-character cut, while "短题" plus a 4-character suffix is 6
            // characters and appears whole.
            string longTitle = "第" + suffix + "章 一个非常非常长的章节标题";
            string[] bid = AddChapters("短题" + suffix, longTitle);
            Page contents = new Browser().Get("index.aspx");
            Assert.Contains("<a href='http://127.0.0.1/book/" + bid[0] + ".html'>短题" + suffix + "</a>", contents.Html);
            // The contents page keeps the first 14 characters and then adds "...".
            Assert.Contains("<a href='http://127.0.0.1/book/" + bid[1] + ".html'>" + longTitle.Substring(0, 14) + "...</a>", contents.Html);
        }

        [Fact]
        public void ChapterShowsItsTitleContentAndNeighbourLinksThatOpenThem()
        {
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 4);
            string[] bid = AddChapters("甲" + suffix, "乙" + suffix, "丙" + suffix);
            var reader = new Browser();
            Page chapter = reader.Get("Book.aspx?BID=" + bid[1]);
            Assert.Contains("<title>乙" + suffix + "</title>", chapter.Html);
            Assert.Contains("<h2 id=\"T\">乙" + suffix + "</h2>", chapter.Html);
            Assert.Contains("<div id=\"H\"><p>乙" + suffix + "的<b>正文</b></p></div>", chapter.Html);
            // HLink_Syy points to the previous chapter and HLink_Xyy to the next one, both under
            // /Book/ with a capital B.
            Assert.Equal("/Book/" + bid[0] + ".html", Link(chapter, "HLink_Syy"));
            Assert.Equal("/Book/" + bid[2] + ".html", Link(chapter, "HLink_Xyy"));
            // Following the next link must open that chapter, so the /Book/N.html path has to
            // resolve.
            Assert.Contains("<h2 id=\"T\">丙" + suffix + "</h2>", reader.Get(Link(chapter, "HLink_Xyy")).Html);
            // The lower-case path used on the contents page must work as well.
            Assert.Contains("<h2 id=\"T\">甲" + suffix + "</h2>", reader.Get("book/" + bid[0] + ".html").Html);
        }

        [Fact]
        public void FirstAndLastChaptersLinkToThemselves()
        {
            string last = AddChapters("末章" + Guid.NewGuid().ToString("N").Substring(0, 4))[0];
            // The first /book/N.html link on the contents page is taken to be the first chapter,
            // and the chapter just added to be the last.
            string first = Regex.Match(new Browser().Get("index.aspx").Html, "/book/(\\d+)\\.html").Groups[1].Value;
            Page page = new Browser().Get("Book.aspx?BID=" + first);
            Assert.Equal("/Book/" + first + ".html", Link(page, "HLink_Syy"));
            page = new Browser().Get("Book.aspx?BID=" + last);
            Assert.Equal("/Book/" + last + ".html", Link(page, "HLink_Xyy"));
        }

        [Fact]
        public void UnknownAndNonNumericBidShowTheAlertsThenTheContents()
        {
            // BID 999999 is assumed to be absent, while "abc" fails the numeric check; each gives
            // its own alert and then goes back to the contents page.
            Assert.Contains("alert('对不起,找不到该章节,请联系管理员');document.location.replace('/index.aspx')", new Browser().Get("Book.aspx?BID=999999").Html);
            Assert.Contains("alert('对不起,请您不要尝试破坏程序');document.location.replace('/index.aspx')", new Browser().Get("Book.aspx?BID=abc").Html);
        }

        [Fact]
        public void HeaderShowsTheBookSettingsOnBothPages()
        {
            foreach (string html in ReaderPages("页眉"))
            {
                Assert.Contains("<meta name=\"description\" content=\"一本关于雪的书\" />", html);
                Assert.Contains("<meta name=\"keywords\" content=\"雪,小说\" />", html);
                Assert.Contains("<h1>雪中行</h1>", html);
                Assert.Contains("<a href=\"http://author.example/\">林中客</a>", html);
            }
        }

        [Fact]
        public void FooterHoldsTheNoticeThatItsCheckLooksFor()
        {
            foreach (string html in ReaderPages("页脚"))
            {
                // The footer div's text must contain FENLEREL, and the page must not show the
                // warning text.
                Assert.Matches("<div id=\"Footer1_legal\">[^<]*FENLEREL", html);
                Assert.DoesNotContain("请勿更改版权", html);
            }
        }
    }
}
