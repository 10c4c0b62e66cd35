/*
 * Checks RefreshServerInfoAsync against a stub HTTP handler that records each requested URL. A
 * JSON answer must replace the local name, website, news and info lines. A server error must leave
 * the local values and the status unchanged. A blank ServerInfoUrl must send no request at all.
 */
using System.Net;
using RedMLauncher.Models;

namespace RedMLauncher.Tests;

public sealed class ServerInfoTests
{
    private const string ServerInfoUrl = "http://server-info.test/info.json";

    [Fact]
    public async Task RefreshServerInfo_RemoteAnswerReplacesTheLocalInfo()
    {
        // The whitespace-only news entry is expected to be dropped, and the trailing period must
        // not end up in the rule link's Url.
        var handler = new StubHandler(_ => StubHandler.Json("""
            {"serverName":"Grenzland RP","website":"https://grenzland.test","news":["Neue Karte"," "],
             "infoLines":["Whitelist offen"],"additionalInfoLines":["Regeln: https://grenzland.test/regeln."]}
            """));
        var viewModel = TestSupport.CreateViewModel(new LauncherSettings { ServerName = "Lokal", ServerInfoUrl = ServerInfoUrl }, handler);

        await viewModel.RefreshServerInfoAsync();

        Assert.Equal([ServerInfoUrl], handler.RequestedUrls);
        Assert.Equal("Server-Infos geladen", viewModel.Status);
        Assert.Equal("Grenzland RP", viewModel.ServerName);
        Assert.Equal("https://grenzland.test", viewModel.Website);
        Assert.Equal(["Neue Karte"], viewModel.News);
        Assert.Equal(["Whitelist offen"], viewModel.ServerInfoLines.Select(line => line.Text));
        Assert.Equal("https://grenzland.test/regeln", Assert.Single(viewModel.AdditionalServerInfoLines).Url);
    }

    [Fact]
    public async Task RefreshServerInfo_KeepsTheLocalLinesWithoutAnAnswer()
    {
        // A 500 answer stands for a server without a usable answer; the status stays Bereit
        // instead of Server-Infos geladen.
        var failing = new StubHandler(_ => new HttpResponseMessage(HttpStatusCode.InternalServerError));
        var viewModel = TestSupport.CreateViewModel(new LauncherSettings { ServerName = "Lokal", RedMServerAddress = "127.0.0.1:30120", ServerInfoUrl = ServerInfoUrl }, failing);

        await viewModel.RefreshServerInfoAsync();

        Assert.Single(failing.RequestedUrls);
        Assert.Equal("Bereit", viewModel.Status);
        Assert.Equal("Lokal", viewModel.ServerName);
        Assert.Equal("RedM: 127.0.0.1:30120", viewModel.ServerInfoLines[0].Text);

        // Default settings have an empty ServerInfoUrl, so the handler must record no request.
        var blankUrl = new StubHandler(_ => StubHandler.Json("{}"));
        await TestSupport.CreateViewModel(new LauncherSettings(), blankUrl).RefreshServerInfoAsync();
        Assert.Empty(blankUrl.RequestedUrls);
    }
}
