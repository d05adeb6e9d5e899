using System.Net;
using System.Text.RegularExpressions;

// Drives the pages of the running program (start.sh) over HTTP as a browser does: a session cookie, and
// postbacks that send back the form's fields with __EVENTTARGET, or NAME.x/NAME.y for an image button.
sealed class Browser
{
    readonly HttpClient http = new(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new() })
    { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    string path = "";
    public string Page = "";
    public HttpResponseMessage Response = null!;

    public static async Task<Browser> SignedIn(int hid)
    {
        var browser = new Browser();
        await browser.Get("AccountDeptUserid.aspx");
        await browser.Submit(("txt_hid", hid.ToString()), ("btn_signin", "Sign in"));
        await browser.Get("med_accept.aspx");
        return browser;
    }

    public async Task Get(string url)
    {
        path = url;
        await Take(await http.GetAsync(url));
    }

    public Task PostBack(string target, params (string, string)[] fields) =>
        Submit([("__EVENTTARGET", target), .. fields]);

    public Task Click(string imageButton, params (string, string)[] fields) =>
        Submit([(imageButton + ".x", "1"), (imageButton + ".y", "1"), .. fields]);

    // Follows the postback link of a grid row, found by a text of that row.
    public Task ClickInRow(string rowText, string linkButton)
    {
        var row = Regex.Matches(Page, "<tr.*?</tr>", RegexOptions.Singleline).First(m => m.Value.Contains(rowText)).Value;
        return PostBack(Regex.Match(row, @"__doPostBack\(&#39;([^&]*" + linkButton + ")&#39;").Groups[1].Value);
    }

    public string Text(string id) => WebUtility.HtmlDecode(Regex.Match(Page, $"id=\"{id}\"[^>]*>([^<]*)<").Groups[1].Value);

    public string[] Options(string select) =>
        Regex.Matches(Regex.Match(Page, $"<select name=\"{select}\".*?</select>", RegexOptions.Singleline).Value, ">([^<]*)</option>")
            .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();

    public bool Shows(string id) => Page.Contains($"id=\"{id}\"");

    // The form's fields as a browser sends them: hidden and text inputs, and each list's selected option.
    async Task Submit(params (string Name, string Value)[] fields)
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Page, "<input [^>]*type=\"(?:hidden|text)\"[^>]*>"))
            form[Regex.Match(input.Value, "name=\"([^\"]*)").Groups[1].Value] =
                WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)").Groups[1].Value);
        foreach (Match select in Regex.Matches(Page, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
        {
            var option = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success) option = Regex.Match(select.Value, "<option value=\"([^\"]*)\"");
            form[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        foreach (var (name, value) in fields) form[name] = value;
        await Take(await http.PostAsync(path, new FormUrlEncodedContent(form)));
    }

    async Task Take(HttpResponseMessage response)
    {
        Response = response;
        Page = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.InternalServerError) throw new Exception(Page);
    }
}
