using OBRINOR;
using Xunit;

// MAUI and the chrome client keep static state, so the app is booted by one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void Boot_ShowsMainPageWithTheHomePageAndTheYellowStatusBar()
    {
        string screen = Handset.Boot(typeof(MainPage).Assembly);

        Assert.IsType<MainPage>(Handset.Page);
        Assert.Contains("page loaded: https://shop.example\n", screen);
        Assert.Contains("status bar #fdb815 with light-status-bar icons, soft input AdjustResize\nweb page: https://shop.example (3 scripts run)\n", screen);
    }
}
