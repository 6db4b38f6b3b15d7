using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Book.Tests
{
    /// <summary>
    /// The site served from a copy of src/ by the README's start script, with the stand-in on a data folder
    /// of its own, set up once through Install.aspx and Default.aspx as a new owner does.
    /// </summary>
    public class Site : IDisposable
    {
        public const string Root = "http://127.0.0.1:18080/";
        public readonly string WebRoot;
        public readonly string InstallLanding;
        public readonly string SetupLanding;
        /// <summary>
        /// The field initializer creates the temporary folder before the constructor body runs.
        /// </summary>
        readonly string temp = Directory.CreateTempSubdirectory("booksite").FullName;
        readonly Process server;
        readonly StringBuilder log = new StringBuilder();

        public Site()
        {
            string repo = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "start.sh"))) repo = Path.GetDirectoryName(repo);
            WebRoot = Path.Combine(temp, "site");
            CopyTree(Path.Combine(repo, "src"), WebRoot);
            string config = Path.Combine(WebRoot, "web.config");
            // WebSystemWJT is switched on, and XML comments are put around the start of
            // appSettings. If either text is absent, Replace leaves the file as it was without an
            // error.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"WebSystemWJT\" value=\"False\"", "\"WebSystemWJT\" value=\"True\"")
                .Replace("<appSettings>", "<!-- 设置 --><appSettings><!-- 站点 -->"));

            var start = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { Path.Combine(repo, "start.sh"), WebRoot, "18080", "14330", Path.Combine(temp, "data") }) start.ArgumentList.Add(arg);
            server = Process.Start(start);
            // The handlers run on other threads, so each appends under the lock. The collected log
            // is shown when Settle times out.
            server.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            server.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // The first start gets 180 seconds; the restarts after each setup post get 60.
            Settle(180);

            var owner = new Browser();
            InstallLanding = owner.Submit(owner.Get("Install.aspx"), "btnSave",
                "txtIP", "127.0.0.1,14330", "txtDB", "Book", "txtName", "sa", "txtPwd", "se;cret").Url;
            Settle(60);
            SetupLanding = owner.Submit(owner.Get("Default.aspx"), "btnNew",
                "txtBookName", "雪中行", "txtZZ", "林中客", "txtBookDesc", "一本关于雪的书", "txtBookKey", "雪,小说",
                "txturl", "http://author.example/", "txtUserName", "owner", "txtUserPwd", "pw-123").Url;
            Settle(60);
        }

        /// <summary>Waits out the restart that writing web.config sets off, until a page answers in full.</summary>
        void Settle(int seconds)
        {
            // The first poll waits 3 seconds, so it does not come before the restart it is meant
            // to wait out.
            Thread.Sleep(3000);
            for (DateTime end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(1000))
            {
                try
                {
                    // The site counts as ready only when the login page contains its btndl button.
                    // A failed request reaches here wrapped in an AggregateException from .Result
                    // and is retried a second later.
                    if (new Browser().Get("admin/index.aspx").Html.Contains("btndl")) return;
                }
                catch (AggregateException) { }
                // The log is read under the same lock that the output handlers use.
                if (DateTime.Now > end) lock (log) throw new TimeoutException("the site did not answer:\n" + log);
            }
        }

        static void CopyTree(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                if (Path.GetFileName(dir) != "obj") CopyTree(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public string Read(string file)
        {
            return File.ReadAllText(Path.Combine(WebRoot, file));
        }

        public void Dispose()
        {
            // Passing true kills the whole process tree, so the servers that start.sh launched
            // stop too.
            server.Kill(true);
            server.WaitForExit();
            Directory.Delete(temp, true);
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    /// <summary>A page as the browser got it: where it ended up, and its HTML.</summary>
    public class Page
    {
        public string Url;
        public string Html;

        public string Text
        {
            get { return WebUtility.HtmlDecode(Html); }
        }
    }

    /// <summary>A browser with its own cookies, so its own session, that follows redirects and posts forms back.</summary>
    public class Browser
    {
        /// <summary>
        /// The default handler follows redirects, so a Page's Url is where the browser finally
        /// landed.
        /// </summary>
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(60) };

        public Page Get(string path)
        {
            // A relative path is resolved against Root; a path that starts with "/" resolves
            // against the host root.
            return Read(http.GetAsync(new Uri(new Uri(Site.Root), path)).Result);
        }

        /// <summary>Posts the page's form back with its hidden fields, the given name/value pairs and, if named, the button.</summary>
        public Page Submit(Page page, string button, params string[] fields)
        {
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page.Html, "<input[^>]*type=\"hidden\"[^>]*>"))
                form[Attribute(input.Value, "name")] = WebUtility.HtmlDecode(Attribute(input.Value, "value"));
            // The given pairs overwrite the hidden fields, which is how Click sets __EVENTTARGET.
            // The pairs must come as name, value, so an odd count throws.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            // The button's value is scraped from the page; if the button is not found, an empty
            // value is posted under its name.
            if (button != null) form[button] = Regex.Match(page.Html, "name=\"" + button + "\" value=\"([^\"]*)\"").Groups[1].Value;
            // The form is posted back to the URL the page was finally loaded from.
            return Read(http.PostAsync(page.Url, new FormUrlEncodedContent(form)).Result);
        }

        /// <summary>Runs a link's __doPostBack, as clicking it does.</summary>
        public Page Click(Page page, string target)
        {
            return Submit(page, null, "__EVENTTARGET", target, "__EVENTARGUMENT", "");
        }

        static string Attribute(string tag, string name)
        {
            return Regex.Match(tag, " " + name + "=\"([^\"]*)\"").Groups[1].Value;
        }

        static Page Read(HttpResponseMessage response)
        {
            // After redirects, RequestMessage is the last request sent, so its URI is the final
            // address.
            return new Page { Url = response.RequestMessage.RequestUri.ToString(), Html = response.Content.ReadAsStringAsync().Result };
        }
    }
}
