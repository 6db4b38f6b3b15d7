/*
 * Checks what the Site fixture's one-time pass through Install.aspx and Default.aspx left behind:
 * where each form landed and the values written into web.config. It also checks that both setup
 * pages send visitors to the contents page and still show their forms to the logged-in owner.
 */
using Xunit;

namespace Book.Tests
{
    /// <summary>Jobs 1 and 2: the Site fixture has filled in Install.aspx and Default.aspx as a new owner does.</summary>
    [Collection("site")]
    public class SetupTests
    {
        readonly Site site;

        public SetupTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void InstallWritesTheConnectionStringThenOpensBookSetup()
        {
            // InstallLanding is the URL that the fixture's Install.aspx post ended on.
            Assert.EndsWith("/Default.aspx", site.InstallLanding);
            // The password holds a semicolon, which stays inside its value.
            Assert.Contains("key=\"ConnectionString\" value=\"Data Source=127.0.0.1,14330;Initial Catalog=Book;User ID=sa;Password=&quot;se;cret&quot;\"", site.Read("web.config"));
        }

        [Fact]
        public void SetupPagesOpenOnlyForTheOwnerOnceTheBookIsSetUp()
        {
            var visitor = new Browser();
            // Once the book is set up, a browser without a login is redirected away from both
            // setup pages.
            Assert.Equal(Site.Root + "index.aspx", visitor.Get("Install.aspx").Url);
            Assert.Equal(Site.Root + "index.aspx", visitor.Get("Default.aspx").Url);
            var owner = new Browser();
            AdminTests.LogIn(owner);
            // The txtIP and txtBookName inputs show that the setup forms themselves were served,
            // not a redirect.
            Assert.Contains("txtIP", owner.Get("Install.aspx").Html);
            Assert.Contains("txtBookName", owner.Get("Default.aspx").Html);
        }

        [Fact]
        public void BookSetupWritesTheSettingsAndCreatesTheTableThenOpensTheContents()
        {
            // Default.aspx redirects only once BookService.SQL() has created BookRead through the stand-in.
            Assert.EndsWith("/index.aspx", site.SetupLanding);
            string config = site.Read("web.config");
            Assert.Contains("key=\"BookName\" value=\"雪中行\"", config);
            Assert.Contains("key=\"BookAuthor\" value=\"林中客\"", config);
            Assert.Contains("key=\"BookDesc\" value=\"一本关于雪的书\"", config);
            Assert.Contains("key=\"BookKey\" value=\"雪,小说\"", config);
            Assert.Contains("key=\"AuthorPage\" value=\"http://author.example/\"", config);
            Assert.Contains("key=\"BookUserName\" value=\"owner\"", config);
            Assert.Contains("key=\"BookUserPass\" value=\"pw-123\"", config);
        }
    }
}
