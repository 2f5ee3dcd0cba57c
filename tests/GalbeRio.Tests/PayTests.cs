/*
 * Checks the payslip advice and wage advancement screens by driving the app and inspecting both
 * view models and the requests sent to the server. Each test starts the app fresh, signs in as the
 * employee and stores in _since the size of the fixture's request log, so Recent and
 * WaitForRequest see only this test's traffic. OpenWageAdvancement opens the withdraw tab and
 * waits for the available funds before a test touches the page. Controls that have no name are
 * reached by walking the logical tree with Descendants, and every wait is a 20-second WaitUntil
 * poll run through _driver.OnMain.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.ViewModels.Payslip;
using GalbeRio.ViewModels.WadgeAdvancement;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Common.PayslipAdvice;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.WadgeAdvancement;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    /// <summary>
    /// Shares the "app" collection with the other test classes, so xUnit never runs it alongside
    /// them against the one app.
    /// </summary>
    [Collection("app")]
    public class PayTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;
        /// <summary>
        /// Request log length at the start of the test; Recent skips that many entries.
        /// </summary>
        int _since;

        public PayTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task PayslipAdviceShowsTheLatestCycleAndStepsBack()
        {
            await _driver.StartFresh();
            // Set after StartFresh and before sign-in, so sign-in requests count as this test's
            // own.
            _since = _app.Requests().Length;
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();
            // Tap comes from AppDriver through the static using.
            await _driver.OnMain(() => Tap(_driver.Find<Label>(profile, "TimeSheetCellNameLabel")));

            var page = await _driver.WaitForPage<PayslipAdvicePage>();
            var viewModel = (PayslipAdviceViewModel)page.BindingContext;
            // Values are read only once the advice has loaded and the view is idle.
            await WaitUntil(() => viewModel.PayslipAdvice != null && !viewModel.IsBusy);
            Assert.Equal(new DateTime(2024, 4, 22), viewModel.SelectedPayPeriodCycle.PeriodStart);
            Assert.Equal(423.25m, viewModel.PayslipAdvice.ShiftsSubTotal);
            Assert.Equal(12.00m, viewModel.PayslipAdvice.AllowancesSubTotal);
            var latest = await WaitForRequest("POST", "/api/v1/mobile/payslip");
            // EmployeeIds is an array; the signed-in employee 201 is its only expected entry
            // checked here.
            Assert.Equal(201, latest.GetProperty("EmployeeIds")[0].GetInt32());
            // StartsWith allows any time part after the date in the serialized start.
            Assert.StartsWith("2024-04-22", latest.GetProperty("DateStart").GetString());

            // "<" steps back to the earlier cycle and asks for its advice.
            await _driver.OnMain(() => Tap(Descendants(page).OfType<Label>().First(l => l.Text == "<")));
            // Two payslip requests since sign-in means the step back sent its own request, and
            // waiting for IsBusy to clear means the view model has taken the new cycle.
            await WaitUntil(() => Recent().Count(r => r.Path == "/api/v1/mobile/payslip") == 2 && !viewModel.IsBusy);
            Assert.Equal(new DateTime(2024, 4, 15), viewModel.SelectedPayPeriodCycle.PeriodStart);
            var earlier = Recent().Last(r => r.Path == "/api/v1/mobile/payslip").Body;
            Assert.StartsWith("2024-04-15", earlier.GetProperty("DateStart").GetString());
            // The test never chooses a calendar, so PayCalendarId 3 is taken from the selected
            // cycle's data.
            Assert.Equal(3, earlier.GetProperty("PayCalendarId").GetInt32());
        }

        [Fact]
        public async Task WageAdvancementWithdrawsAnEditedAmountAndShowsHistory()
        {
            var (tabs, withdraw) = await OpenWageAdvancement();
            var viewModel = (WageAdvancementWithdrawViewModel)withdraw.BindingContext;
            // The initial withdrawal value of 245 is also what the edit entry shows below.
            Assert.Equal(245, viewModel.WithdrawalValue);
            Assert.Equal("BSB 062-000 Acc 1234 5678", viewModel.EmployeeAvailableFund.BankAccount);

            // Tapping the amount opens the edit view; the saved amount is what is transferred.
            await _driver.OnMain(() =>
            {
                var amountLabel = withdraw.FindByName<Label>("WithdrawAmountLabel");
                // The label's tap recognizer is fired with the label as its sender, as a real tap
                // would do.
                amountLabel.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(amountLabel);
            });
            var editView = withdraw.FindByName<WadgeAdvancementEditWithdrawAmountView>("WadgeAdvancementEditWithdrawAmountView");
            // The entry is filled from the current withdrawal value, so "245" shows the edit view
            // has opened.
            await WaitUntil(() => editView.FindByName<Entry>("WithdrawAmountEntry").Text == "245");
            await _driver.OnMain(() =>
            {
                editView.FindByName<Entry>("WithdrawAmountEntry").Text = "200";
                editView.FindByName<Button>("SaveButton").SendClicked();
            });
            // Checked right after the OnMain call returns, so the save must update WithdrawalValue
            // before it returns.
            Assert.Equal(200, viewModel.WithdrawalValue);

            // The confirmation is opened, closed and opened again; one confirmation sends one withdrawal.
            var confirmation = withdraw.FindByName<WageAdvancementTransferConfirmationView>("WageAdvancementTransferConfirmationView");
            var confirmationLayout = withdraw.FindByName<ContentView>("WageAdvancementTransferConfirmationViewLayout");
            await _driver.OnMain(() => withdraw.FindByName<Button>("TransferButton").SendClicked());
            await WaitUntil(() => confirmationLayout.IsVisible);
            // Single requires exactly one "Close" button inside the confirmation view.
            await _driver.OnMain(() => Descendants(confirmation).OfType<Button>().Single(b => b.Text == "Close").SendClicked());
            await WaitUntil(() => !confirmationLayout.IsVisible);
            await _driver.OnMain(() => withdraw.FindByName<Button>("TransferButton").SendClicked());
            await WaitUntil(() => confirmationLayout.IsVisible);
            // This is the confirmation's own TransferButton, not the page's button pressed to open
            // it.
            await _driver.OnMain(() => confirmation.FindByName<Button>("TransferButton").SendClicked());

            var body = await WaitForRequest("POST", "/wageadvancement/withdraw");
            Assert.Equal(200, body.GetProperty("Amount").GetDecimal());
            Assert.Equal(201, body.GetProperty("EmployeeId").GetInt32());
            // The success animation starting is taken as the end of the transfer on the page side.
            await WaitUntil(() => viewModel.IsSuccessAnimating);

            var tabsViewModel = (TabbedViewBaseViewModel)tabs.BindingContext;
            var history = (WageAdvancementHistoryPage)tabsViewModel.TabbedViews.First(t => t.Name == "History").ContentView;
            await _driver.OnMain(() => tabsViewModel.ChangeViewCommand.Execute(tabsViewModel.TabbedViews.First(t => t.Name == "History")));
            var historyViewModel = (WageAdvancementHistoryViewModel)history.BindingContext;
            await WaitUntil(() => historyViewModel.Ledgers?.Count == 2);
            // For each templated row, the texts of its labels in tree order; index 1 of each row
            // holds the amount.
            var rows = await _driver.OnMain(() => Descendants(history).OfType<ListView>().Single().TemplatedItems.Select(c => Descendants(c).OfType<Label>().Select(l => l.Text).ToList()).ToList());
            Assert.Equal(new[] { "120.00", "180.40" }, rows.Select(r => r[1]));
            // Single proves that opening the confirmation twice still sent exactly one withdrawal.
            Assert.Single(Recent(), r => r.Path == "/wageadvancement/withdraw");
        }

        [Fact]
        public async Task WageAdvancementRefusesAZeroAmountAndSendsNothing()
        {
            var (_, withdraw) = await OpenWageAdvancement();
            var viewModel = (WageAdvancementWithdrawViewModel)withdraw.BindingContext;
            await _driver.OnMain(() =>
            {
                // The value is set straight on the view model, bypassing the edit view, and
                // Transfer is pressed in the same OnMain call.
                viewModel.WithdrawalValue = 0;
                withdraw.FindByName<Button>("TransferButton").SendClicked();
            });

            await _driver.WaitForAlert("Insufficient amount");
            // A zero amount must stop at the alert without opening the confirmation.
            Assert.False(await _driver.OnMain(() => withdraw.FindByName<ContentView>("WageAdvancementTransferConfirmationViewLayout").IsVisible));
            Assert.DoesNotContain(Recent(), r => r.Path == "/wageadvancement/withdraw");
        }

        #region Helpers

        /// <summary>
        /// Signs in fresh and opens the wage advancement tabs, returning the tab page and its
        /// withdraw content once the available funds have loaded.
        /// </summary>
        async Task<(TabbedViewBasePage, WageAdvancementWithdrawPage)> OpenWageAdvancement()
        {
            await _driver.StartFresh();
            _since = _app.Requests().Length;
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            var menuViewModel = (RootPageViewModel)menu.BindingContext;
            // The button exists only once the menu view model reports it visible, so the search
            // below waits for that flag.
            await WaitUntil(() => menuViewModel.IsWageAdvancementButtonVisible);
            // The button sits in the menu list's header and is matched by text prefix, so any
            // suffix on its label still matches.
            await _driver.OnMain(() => Descendants(menu.MenuItemsListView.HeaderElement).OfType<Button>().First(b => b.Text.StartsWith("Wage Advancement")).SendClicked());

            var tabs = await _driver.WaitForPage<TabbedViewBasePage>();
            var withdraw = (WageAdvancementWithdrawPage)((TabbedViewBaseViewModel)tabs.BindingContext).TabbedViews.First(t => t.Name == "Withdraw").ContentView;
            await WaitUntil(() => ((WageAdvancementWithdrawViewModel)withdraw.BindingContext).EmployeeAvailableFund != null);
            return (tabs, withdraw);
        }

        /// <summary>
        /// Depth-first, pre-order walk of the logical tree: each child is yielded before its own
        /// descendants. It is lazy, so callers running it inside OnMain also walk the tree there.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        (string Method, string Path, string Query, JsonElement Body)[] Recent() => _app.Requests().Skip(_since).ToArray();

        async Task<JsonElement> WaitForRequest(string method, string path)
        {
            // Returns the body of the newest matching request once at least one has been recorded.
            await WaitUntil(() => Recent().Any(r => r.Method == method && r.Path == path));
            return Recent().Last(r => r.Method == method && r.Path == path).Body;
        }

        async Task WaitUntil(Func<bool> condition, int seconds = 20)
        {
            // Polls every 50 ms until the deadline, 20 seconds by default.
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (await _driver.OnMain(condition))
                {
                    return;
                }
                await Task.Delay(50);
            }
            // The timeout message names the current page type and all alerts shown, to show where
            // the flow stopped.
            throw new TimeoutException($"condition not met; page {(await _driver.CurrentPage())?.GetType().Name}; alerts: {string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString()))}");
        }

        #endregion
    }
}
